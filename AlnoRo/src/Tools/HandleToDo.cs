/*
 * Sends pending local changes to the server and then refreshes the local employment list. It
 * uploads queued candidacy entries, then queued employment confirmations or refusals, each batch
 * as one stacked request. Every queued entry the server acknowledges with ok is deleted. It then
 * downloads employments for today's query date in the active space, replaces each one in the local
 * table, and flags every stored employment missing from that download as deleted. The result is
 * false when offline or when any upload record was not acknowledged. Network and parsing
 * exceptions reach the caller.
 */
using AlnoRo.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace AlnoRo.Tools
{
    class HandleToDo
    {
        /// <summary>
        /// Replaced by the active Space on each run; its Space_Name goes with the candidacy upload
        /// and with the download.
        /// </summary>
        private Space actSpace = new Space();
        public async Task<bool> HandleTODOs()
        {
            if (!CrossConnectivity.Current.IsConnected) return false;
            List<AlnoRoEmployment> employments = new List<AlnoRoEmployment>();

            // Get whole Data, login into server & call the webpost api service
            bool res = true;

            // Credentials come from the login row with ID 0 and are used for every request in this
            // run.
            AlnoRoLogin login = await App.Database.GetLogin(0);

            String cKeyVal;

            List<String> l = new List<String>();
            IEnumerable<CandidacyToDo> tmpList = await App.Database.GetAllCandidacyToDo();
            actSpace = await App.Database.GetActiveSpace();

            cKeyVal = "";
            foreach (CandidacyToDo item in tmpList)
            {
                // A candidacy with no application time (zero ticks) is sent as DELETE and any
                // other as CHANGE, each appended to the same stack string.
                cKeyVal = Cloud.BuildUploadRequestParam(cKeyVal, item.EINSATZ_ID, item.BEWORBEN_AM_UTC.Ticks == 0 ? Cloud.RequestMode.rmDelete : Cloud.RequestMode.rmChange, item.BEWORBEN_AM_UTC, "");
            }
            if (!cKeyVal.Equals(""))
            {
                l.Add("data=" + Base64Converter.EncodeParamStr(cKeyVal));
                l.Add("space=" + Base64Converter.EncodeParamStr(actSpace.Space_Name));

                // The response is again a stack. Each non-blank record carries the EINSATZ_ID in
                // field 0 and the status in field 1.
                cKeyVal = await Cloud.WebPost("planbcandidacy", "upload", "001", l, login.Email, login.Password);

                String[] dat = Cloud.SplitStack(cKeyVal);

                foreach (String s in dat)
                {
                    if (!s.Trim().Equals(""))
                    {
                        string[] item = Cloud.SplitStackItem(s);
                        // An ok status removes the queued entry through a stub object that holds
                        // only its EINSATZ_ID. Any other status leaves the entry queued and makes
                        // the result false.
                        if (Cloud.StringToResponseStatus(item[1]) == Cloud.ResponseStatus.rsOK)
                        {
                            CandidacyToDo ct = new CandidacyToDo();
                            ct.EINSATZ_ID = Convert.ToInt32(item[0]);
                            await App.Database.DeleteCandidacyToDo(ct);
                        }
                        else
                        {
                            if (res) res = false;
                        }
                    }
                }
            }
            IEnumerable<EmploymentToDo> tmpListE = await App.Database.GetAllEmploymentToDo();

            cKeyVal = "";
            foreach (EmploymentToDo item in tmpListE)
            {
                // Confirmed entries are sent as CONFIRM and the rest as REFUSE, stamped with their
                // change time. Unlike the candidacy upload, no space parameter is added.
                cKeyVal = Cloud.BuildUploadRequestParam(cKeyVal, item.EINSATZ_ID, item.BESTAETIGT ? Cloud.RequestMode.rmConfirm : Cloud.RequestMode.rmRefuse, item.AENDERUNG_AM_UTC, "");
            }
            if (!cKeyVal.Equals(""))
            {
                l = new List<String>();
                l.Add("data=" + Base64Converter.EncodeParamStr(cKeyVal));

                cKeyVal = await Cloud.WebPost("planbemployment", "upload", "001", l, login.Email, login.Password);

                String[] dat = Cloud.SplitStack(cKeyVal);

                foreach (String s in dat)
                {
                    if (!s.Trim().Equals(""))
                    {
                        string[] item = Cloud.SplitStackItem(s);
                        if (Cloud.StringToResponseStatus(item[1]) == Cloud.ResponseStatus.rsOK)
                        {
                            EmploymentToDo ct = new EmploymentToDo();
                            ct.EINSATZ_ID = Convert.ToInt32(item[0]);
                            await App.Database.DeleteEmploymentToDo(ct);
                        }
                        else
                        {
                            if (res) res = false;
                        }
                    }
                }
            }

            // Refresh date
            l = new List<String>();
            // DateToSync converts today's local midnight to UTC before formatting it.
            l.Add("querydate=" + DateTimeConverter.DateToSync(DateTime.Today));
            l.Add("space=" + Base64Converter.EncodeParamStr(actSpace.Space_Name));

            cKeyVal = await Cloud.WebPost("planbcandidacy", "download", "001", l, login.Email, login.Password);

            String[] dat2 = Cloud.SplitStack(cKeyVal);
            foreach (String s in dat2)
            {
                if (!s.Trim().Equals(""))
                {
                    // Refresh
                    string[] item = Cloud.SplitStackItem(s);
                    // Field 0 is the ID, field 2 the last-change timestamp and field 3 the data.
                    // The data holds seventeen hash-separated values, read by fixed position and
                    // each passed through Base64Converter.DecodeParamStr. A record with fewer
                    // fields makes the indexing throw.
                    string[] employment = Cloud.SplitItemData(item[3]);
                    
                    AlnoRoEmployment pe = new AlnoRoEmployment();

                    pe.ID = Convert.ToInt32(item[0]);
                    // LAST_CHANGE is converted to local time. The confirm and refuse times below
                    // are kept without conversion.
                    pe.LAST_CHANGE = DateTimeConverter.SyncToDateTime(item[2]);
                    pe.FIRMA_KURZNAME = Base64Converter.DecodeParamStr(employment[0]);
                    pe.FIRMA_LANGNAME = Base64Converter.DecodeParamStr(employment[1]);
                    pe.Department = Base64Converter.DecodeParamStr(employment[2]);
                    pe.ADR_LAND = Base64Converter.DecodeParamStr(employment[3]);
                    pe.ADR_PLZ = Base64Converter.DecodeParamStr(employment[4]);
                    pe.City = Base64Converter.DecodeParamStr(employment[5]);
                    pe.ADR_STRASSE = Base64Converter.DecodeParamStr(employment[6]);
                    pe.Note = Base64Converter.DecodeParamStr(employment[7]);
                    // The day goes through SyncToDate's day correction. The start, end and pause
                    // times are placed on that day before conversion to local time, and Date and
                    // Time hold display text built from them.
                    pe.EINSATZ_TAG = DateTimeConverter.SyncToDate(Base64Converter.DecodeParamStr(employment[8]));
                    pe.Date = pe.EINSATZ_TAG.ToString("ddd dd.MM.yyyy");
                    pe.EINSATZ_VON = DateTimeConverter.SyncToTime(Base64Converter.DecodeParamStr(employment[9]), pe.EINSATZ_TAG).ToString("HH:mm");
                    pe.EINSATZ_BIS = DateTimeConverter.SyncToTime(Base64Converter.DecodeParamStr(employment[10]), pe.EINSATZ_TAG).ToString("HH:mm");
                    pe.Time = pe.EINSATZ_VON + " - " + pe.EINSATZ_BIS;
                    pe.EINSATZ_PAUSE = DateTimeConverter.SyncToTime(Base64Converter.DecodeParamStr(employment[11]), pe.EINSATZ_TAG);
                    pe.Phone = Base64Converter.DecodeParamStr(employment[12]);
                    pe.Job = Base64Converter.DecodeParamStr(employment[13]);
                    pe.BESTAETIGT_AM = DateTimeConverter.SyncToDateTime(Base64Converter.DecodeParamStr(employment[14]), false);
                    pe.ABGELEHNT_AM = DateTimeConverter.SyncToDateTime(Base64Converter.DecodeParamStr(employment[15]), false);
                    pe.KUNDEN_INFO = Base64Converter.DecodeParamStr(employment[16]);

                    // Collects the IDs in this download so the step below can tell which stored
                    // employments were not sent.
                    employments.Add(pe);

                    // InsertEmployment deletes and then reinserts, so an employment already stored
                    // is overwritten with the downloaded values.
                    await App.Database.InsertEmployment(pe);
                }
            }



            // Every stored employment whose ID is missing from this download, which is all of them
            // when the download is empty, is kept but marked Deleted. That flag excludes it from
            // GetAufIDList.
            List<AlnoRoEmployment> removeableEmployments = (from p in await App.Database.GetAllEmployments()
                                                           where employments.Any(e => p.ID == e.ID) == false
                                                           select p).ToList();
            foreach (AlnoRoEmployment item in removeableEmployments)
            {
                item.Deleted = true;
                await App.Database.UpdateEmployment(item);
            }

            return res; 
        }
    }
}
