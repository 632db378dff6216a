/*
 * Extension helpers that wrap an enumerator in a StoppableCoroutine, optionally paired with the
 * MonoBehaviour that will run it.
 */
using System.Collections;
using UnityEngine;

public static class StoppableCoroutineExtensions
{
        public static StoppableCoroutine MakeStoppable(this IEnumerator generator)
        {
            return new StoppableCoroutine(generator);
        }

        public static StoppableCoroutineMono MakeStoppableMono(this IEnumerator generator, MonoBehaviour mono)
        {
            return new StoppableCoroutineMono(mono, new StoppableCoroutine(generator));
        }
}
