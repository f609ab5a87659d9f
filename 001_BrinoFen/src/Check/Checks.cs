/*
 * Checks a supplied password against the "password" app setting and parses strings into int or
 * DateTime. Every parse failure becomes a plain Exception with a fixed message. All methods are
 * static and share no state.
 */
using System;
using System.Configuration;

namespace BrinoFen.Check
{
    public class Checks
    {
        public static bool CheckPass(string pass)
        {
            // A missing "password" key makes AppSettings return null, so ToString throws before
            // any comparison.
            string conf_password = ConfigurationManager.AppSettings["password"].ToString();
            if(string.Equals(pass, conf_password))
                return true;
            return false;
        }

        public static int GetInt(string id)
        {
            try
            {
                // Bad text like "12a", null, or "3000000000" (beyond int range) all land in the
                // catch below.
                return (int.Parse(id));
            }
            catch
            {
                throw new Exception("Параметр не является числом");
            }
        }

        public static DateTime GetDate(string date)
        {
            try
            {
                return DateTime.Parse(date);
            }
            catch
            {
                throw new Exception("Параметр не является датой");
            }
        }
    }
}
