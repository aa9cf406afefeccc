/*
 * Contract for pooled objects that can be initialized, disposed and given a settable GameObject
 * model.
 */
using System;
using UnityEngine;

public interface IPoolObject : IInitializable, IDisposable
{
    GameObject Model { get; set; }
}
