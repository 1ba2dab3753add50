/*
 * Base for data loaders run as coroutines: Load clears isDone, waits one frame and then sets it,
 * so callers can poll isDone. LoadAtSceneLoaded only waits a frame, and subclasses can override
 * both.
 */
namespace TALDAREN
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    public class GameDataLoaderBase : MonoBehaviour
    {
        public bool isDone { get; protected set; }

        private void Awake()
        {
            isDone = false;
        }

        public virtual IEnumerator Load()
        {
            this.isDone = false;
            yield return null;
            this.isDone = true;
            yield break;
        }

        public virtual IEnumerator LoadAtSceneLoaded()
        {
            yield return null;
            yield break;
        }

    }
}
