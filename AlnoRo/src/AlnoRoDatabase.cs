/*
 * Wraps one asynchronous SQLite connection, obtained through the Xamarin.Forms DependencyService,
 * and offers read, insert, update and clear operations for each table of the app's local store.
 * The parameterless constructor creates every table and blocks until each exists, so the methods
 * below can rely on the tables being there. Several insert methods delete the row with the same
 * primary key and then insert, which replaces a stored row instead of adding a second one. The
 * Clear and DeleteAll methods drop and recreate a whole table. Config values are stored as strings
 * and parsed on read, falling back to a default the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlnoRo.Database;
using Xamarin.Forms;
using SQLite;

namespace AlnoRo
{
    public class AlnoRoDatabase
    {
        /// <summary>
        /// Async connection used by every query method; only the parameterless constructor assigns
        /// it.
        /// </summary>
        SQLiteAsyncConnection database;

        SQLiteConnection sQLiteConnection;

        public AlnoRoDatabase()
        {
            // The connection comes from whichever ISQLite implementation is registered with
            // DependencyService.
            database = DependencyService.Get<ISQLite>().GetConnection();
            // Wait blocks the constructor until the table exists. CreateTableAsync keeps an
            // existing table and its rows, so constructing this class again does not wipe stored
            // data.
            database.CreateTableAsync<AlnoRoLogin>().Wait();

            database.CreateTableAsync<Space>().Wait();
            database.CreateTableAsync<CandidacyToDo>().Wait();
            database.CreateTableAsync<AlnoRoEmployment>().Wait();
            database.CreateTableAsync<IDList>().Wait();
            database.CreateTableAsync<EmploymentToDo>().Wait();
            database.CreateTableAsync<Config>().Wait();
            database.CreateTableAsync<DeviceToken>().Wait();
            database.CreateTableAsync<Appointment>().Wait();
            
        }

        public AlnoRoDatabase(SQLiteConnection sQLiteConnection)
        {
            this.sQLiteConnection = sQLiteConnection;
        }
            //Space
        public async Task<Space> GetActiveSpace()
        {
            // Returns the first Space whose Is_Active is 1, or null when none is active. If
            // several rows are flagged, this query does not fix which one is returned.
            return await database.Table<Space>().Where(x => x.Is_Active == 1).FirstOrDefaultAsync();
        }

        public async Task<List<Space>> GetAllSpaces()
        {
            return await database.Table<Space>().ToListAsync();
        }

        public async Task InsertSpace(Space toBeInserted)
        {
            await database.InsertAsync(toBeInserted);
        }

        public async Task InsertSpaces(List<Space> toBeInserted)
        {
            await database.InsertAllAsync(toBeInserted);
        }

        public async Task UpdateSpace(Space toBeUpdated)
        {
            await database.UpdateAsync(toBeUpdated);
        }

        public async Task UpdateSpaces(List<Space> toBeUpdated)
        {
            await database.UpdateAllAsync(toBeUpdated);
        }

        public async Task ClearSpaces()
        {
            // Dropping and recreating empties the table in two steps and also rebuilds it from the
            // current Space mapping.
            await database.DropTableAsync<Space>();
            await database.CreateTableAsync<Space>();
        }
            //DeviceToken

        public async Task InsertToken(DeviceToken toBeInserted)
        {
            await database.InsertAsync(toBeInserted);
        }

        public async Task DeleteToken()
        {
            await database.DropTableAsync<DeviceToken>();
            await database.CreateTableAsync<DeviceToken>();
        }

        public async Task<DeviceToken> GetToken()
        {
            // FirstAsync throws on an empty table, unlike the FirstOrDefaultAsync used elsewhere,
            // so a token must have been inserted before this is called.
            return await database.Table<DeviceToken>().FirstAsync();
        }

        public async Task UpdateToken(DeviceToken toBeUpdated)
        {
            await database.UpdateAsync(toBeUpdated);
        }

           //Login

        public async Task<AlnoRoLogin> GetLogin(int id)
        {
            return await database.Table<AlnoRoLogin>()
                .Where(x => x.ID == id)
                .FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<AlnoRoLogin>> GetAllLogins()
        {
            return await database.Table<AlnoRoLogin>().ToListAsync();
        }

        /// <summary>
        /// Replaces a stored login by deleting the row with the same primary key and then
        /// inserting. Any exception from the delete is discarded so the insert still runs. The
        /// returned int is InsertAsync's count of rows added.
        /// </summary>
        public async Task<int> SaveLogin(AlnoRoLogin login)
        {
            try
            {
                await database.DeleteAsync(login);
            }
            catch(Exception e)
            {
            }
            return await database.InsertAsync(login);
        }

        public async Task DeleteLogin(AlnoRoLogin login)
        {
            await database.DeleteAsync(login);
        }

        // Candidacy

        public async Task<IEnumerable<CandidacyToDo>> GetAllCandidacyToDo()
        {
            return await database.Table<CandidacyToDo>().ToListAsync();
        }

        public async Task<CandidacyToDo> GetCandidacyToDo(int AID)
        {
            // Matches on EINSATZ_ID and returns null when no entry matches.
            return await database.Table<CandidacyToDo>().Where(x => x.EINSATZ_ID == AID).FirstOrDefaultAsync();
        }

        public async Task DeleteCandidacyToDo(CandidacyToDo toBeDeleted)
        {
            await database.DeleteAsync(toBeDeleted);
        }

        public async Task InsertCandidacyToDo(CandidacyToDo AInsert)
        {
            // Deleting first means that inserting an entry whose key is already stored replaces
            // the earlier row.
            await DeleteCandidacyToDo(AInsert);
            await database.InsertAsync(AInsert);
        }


        // Employments

        public async Task<IEnumerable<EmploymentToDo>> GetAllEmploymentToDo()
        {
            return await database.Table<EmploymentToDo>().ToListAsync();
        }

        public async Task<EmploymentToDo> GetEmploymentToDo(int AID)
        {
            return await database.Table<EmploymentToDo>().Where(x => x.EINSATZ_ID == AID).FirstOrDefaultAsync();
        }

        public async Task DeleteEmploymentToDo(EmploymentToDo toBeDeleted)
        {
            await database.DeleteAsync(toBeDeleted);
        }

        public async Task InsertEmploymentToDo(EmploymentToDo AInsert)
        {
            // Same delete-then-insert replacement as InsertCandidacyToDo.
            await DeleteEmploymentToDo(AInsert);
            await database.InsertAsync(AInsert);
        }

        public async Task<IEnumerable<AlnoRoEmployment>> GetAllEmployments()
        {
            return await database.Table<AlnoRoEmployment>().ToListAsync();
        }

        public async Task DeleteEmployment(AlnoRoEmployment toBeDeleted)
        {
            await database.DeleteAsync(toBeDeleted);
        }

        public async Task UpdateEmployment(AlnoRoEmployment toBeUpdated)
        {
            await database.UpdateAsync(toBeUpdated);
        }

        public async Task InsertEmployment(AlnoRoEmployment AInsert)
        {
            await DeleteEmployment(AInsert);
            // HandleToDo calls this for every downloaded employment, so a repeated download
            // overwrites the stored row with the newly built object.
            await database.InsertAsync(AInsert);
        }

        public async Task DeleteAllEmployments()
        {
            await database.DropTableAsync<AlnoRoEmployment>();
            await database.CreateTableAsync<AlnoRoEmployment>();
        }

        /// <summary>
        /// Removes the employment row with this primary key and records its ID in IDList.
        /// </summary>
        public async Task InsertID(AlnoRoEmployment AInsertID)
        {
            await DeleteEmployment(AInsertID);
            IDList tmp = new IDList();
            tmp.ID = AInsertID.ID;
            await database.InsertAsync(tmp);
        }

        public async Task<List<int>> GetAufIDList()
        {
            // Returns the IDs of employments not flagged Deleted, where a NULL flag counts as 0,
            // whose DATE falls between today and six days ahead, a seven-day window. The bounds
            // are DateTime values turned into text in the current culture, so BETWEEN compares
            // text.
            return await database.QueryScalarsAsync<int>("Select [ID] FROM [AlnoRoEmployment] WHERE COALESCE([Deleted], 0) = 0 AND [DATE] BETWEEN '" + DateTime.Today + "' AND '" + DateTime.Today.AddDays(6) + "'");
        }
     
     
        public async Task<List<int>> GetAngIDList()
        {
            return await database.QueryScalarsAsync<int>("Select [ID] From [Appointment]");
        }

      

        public async Task<List<int>> GetIDList()
        {
            return await database.QueryScalarsAsync<int>("Select [ID] FROM [IDList]");
        }

      

        public async Task InsertAppointment(Appointment toBeInserted)
        {
            await database.InsertAsync(toBeInserted);
        }

    
        public async Task<List<Appointment>> GetAllAppointments()
        {
            return await database.Table<Appointment>().ToListAsync();
        }
     
        public async Task ClearAppointments()
        {
            await database.DropTableAsync<Appointment>();
            await database.CreateTableAsync<Appointment>();
        }

        //Config

        public async Task<IEnumerable<Config>> GetConfig()
        {
            return await database.Table<Config>().ToListAsync();
        }

        public async Task InsertConfig(Config toBeSaved)
        {
            await database.InsertAsync(toBeSaved);
        }

        public async Task ClearConfig()
        {

            // Deletes every row but keeps the table, unlike the drop-and-recreate used by the
            // other Clear methods.
            await database.ExecuteAsync("delete from Config");
        }

        public async Task<string> GetConfigValue(string AName, string ADefault)
        {
            // LIKE matches ASCII letters without regard to case and treats % and _ in AName as
            // wildcards. Only Value is selected, so the other Config fields in the result keep
            // their defaults. When several rows match, the first returned row wins.
            List<Config> tmp = await database.QueryAsync<Config>("SELECT [Value] FROM [CONFIG] WHERE [Name] LIKE ?", AName);
            if (tmp.Count >= 1)
                return tmp[0].Value;
            else
                return ADefault;
        }

        public async Task<float> GetConfigValueFloat(string AName, float ADefault)
        {
            try {
                // Stored floats use a comma as the decimal separator. The default is formatted in
                // the current culture and its separator is swapped for a comma. The stored text
                // then has its commas swapped back before Convert.ToSingle parses it in the
                // current culture. For example, in a culture that uses a period, a stored 1,5
                // becomes 1.5 and parses as 1.5f.
                return Convert.ToSingle((await GetConfigValue(AName, Convert.ToString(ADefault).Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ","))).Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            } catch (Exception e) {
                // Any conversion failure returns the default.
                return ADefault;
            }
        }

        public async Task<int> GetConfigurationInt(string AName, int ADefault)
        {
            try {
                return Convert.ToInt32(await GetConfigValue(AName, ADefault.ToString()));
            } catch (Exception e) {
                // A stored value that is not a whole number in Int32 range, such as 2.5, makes
                // Convert.ToInt32 throw and falls back to ADefault here.
                return ADefault;
            }
        }

        #region Singleton
        /// <summary>
        /// Not used by any method.
        /// </summary>
        static object locker = new object();

        #endregion
    }
}
