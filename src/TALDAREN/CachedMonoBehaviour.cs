/*
 * Base class that looks up its Animation, Collider, ParticleSystem, Rigidbody and Transform once
 * and hides Unity's own properties with those stored references. Awake fills the cache, so reading
 * these properties before Awake has run yields null.
 */
using UnityEngine;

namespace TALDAREN
{
    public abstract class CachedMonoBehaviour : MonoBehaviour
    {
        Animation cachedAnimation;
        public new Animation animation
        {
            get { return cachedAnimation; }
        }

        Collider cachedCollider;
        public new Collider collider
        {
            get { return cachedCollider; }
        }

        ParticleSystem cachedParticleSystem;
        public new ParticleSystem particleSystem
        {
            get { return cachedParticleSystem; }
        }

        Rigidbody cachedRigidbody;
        public new Rigidbody rigidbody
        {
            get { return cachedRigidbody; }
        }

        Transform cachedTransform;
        public new Transform transform
        {
            get { return cachedTransform; }
        }

        void Awake()
        {
            SetCache();
        }

        /// <summary>
        /// Componentのキャッシュ情報をを手動で更新する
        /// </summary>
        public void SetCache()
        {
            // Run this again after components are added or removed at runtime, because the fields
            // are not refreshed otherwise; a component that is absent leaves its field null.
            cachedAnimation = GetComponent<Animation>();
            cachedCollider = GetComponent<Collider>();
            cachedParticleSystem = GetComponent<ParticleSystem>();
            cachedRigidbody = GetComponent<Rigidbody>();
            cachedTransform = base.transform;
        }
    }
}
