/*
 * Lets code that is not a MonoBehaviour start Unity coroutines through an interface. The
 * implementation runs them on the shared scene helper object.
 */
using System.Collections;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController
{
    public interface ICoroutineController
    {
        Coroutine StartCoroutine(IEnumerator i_routine);
    }

    public class CoroutineContollerImpl : ICoroutineController
    {
        public Coroutine StartCoroutine(IEnumerator i_routine)
        {
            return SceneAttachment.AttachCoroutine(i_routine);
        }
    }
}
