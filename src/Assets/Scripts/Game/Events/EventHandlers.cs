/*
 * Declares a generic event handler for one reference-type argument; because T is contravariant, a
 * handler for a base class can be used where one for a derived class is expected.
 */
using System;

namespace Assets.Scripts.Game.Events
{
    [Serializable]
    public delegate void GameEventHandler<in T>(T e) where T:class;
}
