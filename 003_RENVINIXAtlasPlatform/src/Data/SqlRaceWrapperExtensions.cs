using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Extension methods to expose internal instances of classes wrapping OCL SqlRace APIs.
    /// </summary>
    internal static class SqlRaceWrapperExtensions
    {
        /// <summary>
        /// Extension method to obtain the internal value from a wrapper.
        /// </summary>
        /// <typeparam name="TInterface">The interface that the supplied wrapper should expose.</typeparam>
        /// <typeparam name="TImplementation">The implementation object that should back the wrapper.</typeparam>
        /// <typeparam name="TInternal">The internal type that the wrapper interface exposes.</typeparam>
        ///<param name="wrapper">The wrapper to get the internal instance of.</param>
        public static TInternal ToInternal<TInterface, TImplementation, TInternal>(
            this TInterface wrapper)
            where TImplementation : TInterface, ISqlRaceWrapper<TInternal>
        {
            // Only the given implementation type exposes Internal; any other implementation of the
            // interface, or null, fails the type test.
            if (wrapper is TImplementation obj)
            {
                var internalValue = obj.Internal;
                return internalValue;
            }

            // Thrown instead of returning default, so a caller never receives a missing internal
            // instance in silence.
            throw new ArgumentException("Known implementation expected", nameof(wrapper));
        }
    }
}
