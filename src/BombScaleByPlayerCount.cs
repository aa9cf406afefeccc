/*
 * Asset of bomb tuning data: explosion radius curves and sprite dictionaries keyed by player count
 * for small, medium and large bombs, plus curves mapping explosion radius to impact scale and
 * emission count.
 */
using System;
using MyBox;
using UnityEngine;
using UnityEngine.Serialization;

#region UnitySerializer

/// <summary>
/// A concrete subclass of the generic dictionary, so that Unity can serialize int-to-sprite maps.
/// </summary>
[Serializable]
public class SpritesPerPlayerCount : SerializableDictionary<int, Sprite>
{ }

#endregion



public class BombScaleByPlayerCount : ScriptableObject
{
    public AnimationCurve ExplosionRadiusByPlayerCountCurveSmall;
    /// <summary>
    /// Values saved under the old field name still load into the medium curve.
    /// </summary>
    [FormerlySerializedAs ("ExplosionRadiusByPlayerCountCurve") ]
    public AnimationCurve ExplosionRadiusByPlayerCountCurveMedium;
    public AnimationCurve ExplosionRadiusByPlayerCountCurveLarge;
    

    public SpritesPerPlayerCount SpritesPerPlayerCountSmall;
    public SpritesPerPlayerCount SpritesPerPlayerCountMedium;
    public SpritesPerPlayerCount SpritesPerPlayerCountLarge;
    
    public AnimationCurve ImpactScaleByExplosionRadiusCurve;
    public AnimationCurve ExplosionEmissionCountByExplosionRadiusCurve;
}
