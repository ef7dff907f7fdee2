/*
 * Grows an array of instances cloned from one template by the populate callback. Slots below
 * currentIndex hold fetched items, and slots from currentIndex on hold released ones. Fetch hands
 * out the first released slot and grows the array by one when none is free. Release swaps the
 * returned item to the boundary so that split stays intact.
 */
using System;
using UnityEngine;

namespace GartaLin.Classes.Pool
{
    public class Pooler<T> where T : IPoolable
    {
        private T originalInstance;
        private T[] container;
        private int currentIndex;

        Func<T, T> populateFunction;
        Action<T> destroyFunction;

        public Pooler(T originalInstance, Func<T, T> populateFunction, Action<T> destroyFunction)
        {
            this.container = new T[0];

            this.originalInstance = originalInstance;

            this.populateFunction = populateFunction;
            this.destroyFunction = destroyFunction;

        }

        public void Warmup(int count)
        {
            while(container.Length < count)
            {
                Populate();
            }
            
        }

        public T Fetch()
        {

            if(currentIndex == container.Length)
            {
                // Grows by exactly one slot, and that slot becomes the released item at
                // currentIndex.
                Populate();

            }

            container[currentIndex].OnPoolFetch();

            currentIndex++;       

            return container[currentIndex - 1];

        }

        public void Release(T instance)
        {
            instance.OnPoolRelease();
            // Example: container [A,B,C] with currentIndex 3, then Release(A): slot 0 takes C,
            // slot 2 takes A and currentIndex becomes 2, giving [C,B,A].
            container[Array.IndexOf(container, instance)] = container[currentIndex - 1];
            container[currentIndex - 1] = instance;
            currentIndex--;
        }

        private void Populate()
        {
            
            Array.Resize(ref this.container, this.container.Length + 1);
            this.container[this.container.Length - 1] = populateFunction(this.originalInstance);
            // New items start in the released state, which matches their place past currentIndex.
            this.container[this.container.Length - 1].OnPoolRelease();
        }

        public void Clear()
        {
            foreach(var item in container)
            {
                destroyFunction(item);
            }

            this.originalInstance = default(T);
            this.container = new T[0];
            this.currentIndex = 0;
        }
    }
}
