using System;
using System.Text;

namespace AlnoRo.Tools
{
    public class Base64Converter
    {
        /// <summary>
        /// Base64 of the UTF-8 text, escaped for a form body because WebPost joins values as given.
        /// </summary>
        public static String EncodeParamStr(String AValue)
        {
            return Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(AValue)));
        }

        public static String DecodeParamStr(String AValue)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(AValue));
        }
    }
}
