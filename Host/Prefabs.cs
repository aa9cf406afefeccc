using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// The prefab assets: the player (PlayerPrefab.cs) and the bombs (BombPrefabs.cs), with blank art.
    /// Every prefab is made inside EngineRuntime.CreatePrefab: never awoken; Object.Instantiate makes the live copies.
    /// </summary>
    public static class Prefabs
    {
        private static UnityEngine.Sprite s_blank;

        /// <summary>A blank white 8x8 sprite, 0.1 unit wide, centred (all renderers share it: the art is blank).</summary>
        public static UnityEngine.Sprite Blank
        {
            get
            {
                if (s_blank == null)
                {
                    var texture = new Texture2D(8, 8) { name = "Blank" };
                    texture.SetPixels(Enumerable.Repeat(Color.white, 64).ToArray());
                    texture.Apply();
                    s_blank = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f), 80f);
                    s_blank.name = "Blank";
                }
                return s_blank;
            }
        }

        public static void Create(HostAssets assets)
        {
            assets.PlayerPrefab = PlayerPrefab.Create();
            BombPrefabs.Create(assets);
        }

        /// <summary>A child game object on the parent's layer, at a local position.</summary>
        public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
        {
            GameObject go = Build.Child(parent, name);
            go.layer = parent.layer;
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        /// <summary>A child with a blank SpriteRenderer of <paramref name="size"/> units.</summary>
        public static SpriteRenderer Sprite(GameObject parent, string name, float size, int order, float x = 0f, float y = 0f)
        {
            GameObject go = Child(parent, name, x, y);
            go.transform.localScale = new Vector3(size / 0.1f, size / 0.1f, 1f);
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Blank;
            renderer.sortingOrder = order;
            return renderer;
        }

        /// <summary>A child ParticleSystem: a looping emitter (trail) or a one-burst effect (explosion) that waits to be played.</summary>
        public static ParticleSystem Particles(GameObject parent, string name, bool loop, short burst = 0, float y = 0f)
        {
            ParticleSystem particles = Child(parent, name, 0f, y).AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = particles.main;
            main.loop = loop;
            main.playOnAwake = loop;
            main.duration = loop ? 1f : 0.5f;
            main.startLifetime = loop ? 0.3f : 0.6f;
            main.startSpeed = loop ? 0f : 3f;
            main.startSize = 0.05f;
            ParticleSystem.EmissionModule emission = particles.emission;
            emission.rateOverTime = loop ? 30f : 0f;
            if (burst > 0)
            {
                emission.SetBursts(new[] { new ParticleSystem.Burst(0f, burst) });
            }
            ParticleSystem.ColorOverLifetimeModule colors = particles.colorOverLifetime;
            colors.enabled = true;
            return particles;
        }

        /// <summary>Sets a serialized field, private ones of base classes included (what the inspector writes), or a static of the type given as target.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            for (Type type = target as Type ?? target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
