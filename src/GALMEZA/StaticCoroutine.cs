/*
 * Lets plain classes run coroutines by starting them on the singleton Instance.
 */
using UnityEngine;
using System.Collections;

namespace GALMEZA
{
    public class StaticCoroutine : SingletonMonoBehaviour<StaticCoroutine>
    {
        public static void DoCoroutine(IEnumerator routine)
        {
			Instance.StartCoroutine(routine);
        }
    }
}
