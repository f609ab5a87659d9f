using System;

namespace BrinoFen
{
    public static class Constants
    {
        public const string conString = "MainDB";

        public const string NameAdapterFERNamespace = "http://vendor.example/er/integration/mis";
        public const string NameAdapterERNamespace = "";

        public const int CommandTimeout = 300;

        public const int ChildrenAgeUntil = 18;

        /// <summary>
        /// These values are set once, on first use of the class, so the window never moves
        /// afterwards.
        /// </summary>
        public static DateTime MinPeriod = DateTime.Now;
        public static DateTime MaxPeriod = DateTime.Now.AddDays(28);
    }
}
