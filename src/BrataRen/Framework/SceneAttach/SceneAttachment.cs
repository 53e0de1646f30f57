using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    //
    //  Runs coroutines for code that is not a MonoBehaviour, on a helper object made on demand
    //  (and again if it was destroyed).
    //
    public class SceneAttachment : MonoBehaviour
    {
        private static SceneAttachment instance;

        public static Coroutine AttachCoroutine(IEnumerator i_routine)
        {
            if (instance == null)
            {
                instance = new GameObject("SceneAttachment").AddComponent<SceneAttachment>();
            }
            return instance.StartCoroutine(i_routine);
        }
    }
}
