/*
 * Runs actions, swallows their exceptions and collects them, and throws them together as one
 * AggregateException once an exception type reaches its limit. The counts and the collected list
 * persist across Run calls and are reset by any successful action or by the throw.
 */
using System;
using System.Collections.Generic;
namespace TalreBex 
{
    public class CollectExceptionBeforeThrow
    {
        private readonly Dictionary< Type, int > limits;
        private readonly Dictionary< Type, int > counts      = new Dictionary< Type, int >();
        public readonly List< Exception > exceptions = new List< Exception >();
        public CollectExceptionBeforeThrow( Dictionary< Type, int > limits ) {
            this.limits = limits;
        }
        /// <summary>
        /// Returns true on success and false when an exception was swallowed. For example, with
        /// limits {IOException: 3}, three failing calls with IOException return false, then false,
        /// and the third throws an aggregate of all three.
        /// </summary>
        public bool Run( Action action ) {
            try{
                action();
                counts.Clear();
                exceptions.Clear();
                return true;
            } catch( Exception exception ) {
                exceptions.Add( exception );
                // Only the first matching limit entry in dictionary order is counted. An exception
                // that matches no entry is still collected but never triggers a throw, and a limit
                // of 0 or 1 throws on the first match.
                foreach (var keyvaulevalir in limits) {
                    var exceptionInterval = keyvaulevalir.Key;
                    if( exceptionInterval.IsInstanceOfType( exception ) ) {
                        if( counts.ContainsKey( exceptionInterval ) ) {
                            counts[ exceptionInterval ]+=1;
                        } else {
                            counts.Add( exceptionInterval, 1 );
                        }
                        if( keyvaulevalir.Value <= counts[ exceptionInterval ] ) {
                            var exceptionAggregate = new AggregateException ( exceptions );
                            counts.Clear();
                            exceptions.Clear();
                            throw exceptionAggregate;
                        }
                        break;
                    }
                }
                return false;
            }
        }
    }
}
