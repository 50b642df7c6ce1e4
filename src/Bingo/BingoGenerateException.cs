/*
 * Exception type that hands its message to the base Exception.
 */
using System;

namespace Bingo {
    class BingoGenerateException : Exception {

        public BingoGenerateException(string message, string description = null)
            : base(message)
        {
        }
    }
}
