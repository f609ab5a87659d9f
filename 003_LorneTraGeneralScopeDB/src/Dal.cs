/*
 * Lazily creates and caches one data access layer instance per concrete type, built through
 * reflection with the shared static connection string, and returns it under a single lock. A
 * cached instance is reused only while it reports a consistent state. Otherwise it is dropped and
 * rebuilt with the current ConnectionString, so that property must be set before the first call
 * for the instance to work.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace LorneTra.GeneralScope.DB
{
    public enum DalErrorCodes
    {
        IncorrectDalConstructor = 20
    }

    public static class Dal
    {
        private static readonly ILog _log =
            LogManager.GetLogger(typeof(Dal));

        static readonly IDictionary<Type, DataAccessLayerBase> _dals =
            new Dictionary<Type, DataAccessLayerBase>();

        /// <summary>
        /// One lock serialises lookup, eviction and creation, so two threads cannot both add the
        /// same type, which Dictionary.Add would reject.
        /// </summary>
        static readonly object _dalsMutex = new object();

        public static string ConnectionString
        {
            get; set;
        }

        public static T GetDataAccessLayer<T>()
            where T : DataAccessLayerBase
        {
            lock (_dalsMutex)
            {
                if (_dals.ContainsKey(typeof(T)))
                {
                    T dal = (T)_dals[typeof(T)];
                    if (dal.IsConsistentState)
                    {
                        return dal;
                    }

                    // Evicting here lets a later ConnectionString value take effect, because the
                    // base class treats a blank connection string as inconsistent.
                    _dals.Remove(typeof(T));
                }

                // find constructor with one string argument
                Type[] argumentTypes = new Type[1] { typeof(string) };
                // Only a public constructor taking exactly one string matches; a type with nothing
                // but a protected constructor fails here.
                ConstructorInfo ctor = typeof(T).GetConstructor(argumentTypes);
                if (ctor == null)
                {
                    throw new DataAccessLayerException("Can't find constructor for " + typeof(T) +
                                                       " type with one string argument",
                                                       (int)DalErrorCodes.IncorrectDalConstructor,
                                                       "DalErrorCodes_IncorrectDalConstructor");
                }

                try
                {
                    // create instance of DAL
                    T dal = (T)ctor.Invoke(new object[1] { ConnectionString });
                    _dals.Add(typeof(T), dal);
                }
                catch (TargetInvocationException ex)
                {
                    _log.FatalFormat("Can't create Dal of type {0}: {1}", typeof(T), ex);
                    throw new DataAccessLayerException("Can't invoke constructor for " + typeof(T) +
                                                       " type with one string argument",
                            (int)DalErrorCodes.IncorrectDalConstructor,
                            "DalErrorCodes_IncorrectDalConstructor");

                }

                return (T)_dals[typeof(T)];
            }
        }
    }
}
