using System;
using System.Collections.Generic;
using System.Linq;

namespace Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// One shared System.Random serves every call. It is not synchronized, so callers should
        /// stay on a single thread.
        /// </summary>
        private static Random random = new Random();

        // Returns random element in the sequence.
        // Uses Reservoir sampling algorithm.
        // http://en.wikipedia.org/wiki/Reservoir_sampling
        public static T SelectRandom<T>(this IEnumerable<T> sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException();
            }

            // Any() starts an enumeration, so a lazy sequence is enumerated once here and once
            // more below.
            if (!sequence.Any())
            {
                throw new ArgumentException("The sequence is empty.");
            }

            //If collection length is known use more efficient algorithm.
            if (sequence is ICollection<T>)
            {
                ICollection<T> collection = (ICollection<T>)sequence;
                return collection.ElementAt(random.Next(collection.Count));
            }

            int i = 1;
            T result = default(T); // note - default(T) is null for reference types

            foreach (var item in sequence)
            {
                // Item k (1-based) replaces the current result with chance 1/k, which leaves every
                // item with equal chance. For example, with 3 items the third is kept with chance
                // 1/3.
                if (random.Next(i++) == 0)// Impact of this expression decreases when sequence length increases.
                {
                    result = item;
                }
            }

            return result;
        }


        /// <summary>
        /// Same as SelectRandom, but an empty sequence returns default(T) instead of throwing.
        /// </summary>
        public static T SelectRandomOrDefault<T>(this IEnumerable<T> sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException();
            }
            // this covers the empty case, which would cause problems later:
            if (!sequence.Any())
            {
                return default(T);
            }

            //If collection length is known use more efficient algorithm.
            if (sequence is ICollection<T>)
            {
                ICollection<T> collection = (ICollection<T>)sequence;
                return collection.ElementAt(random.Next(collection.Count));
            }

            int i = 1;
            T result = default(T); // note - default(T) is null for reference types

            foreach (var item in sequence)
            {
                if (random.Next(i++) == 0)// Impact of this expression decreases when sequence length increases.
                {
                    result = item;
                }
            }

            return result;
        }
    }
}
