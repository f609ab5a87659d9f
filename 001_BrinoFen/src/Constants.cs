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
        /// These values are read afresh on each use, so the window moves with the clock.
        /// </summary>
        public static DateTime MinPeriod { get { return DateTime.Now; } }
        public static DateTime MaxPeriod { get { return DateTime.Now.AddDays(28); } }
    }
}
