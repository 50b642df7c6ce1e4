/*
 * Serializable event delegate, contravariant in its single class-typed argument.
 */
using System;

namespace TalreBex
{
    [Serializable]
    public delegate void LEventHandler<in T>( T e ) where T : class;
}
