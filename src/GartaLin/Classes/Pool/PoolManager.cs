/*
 * Keeps one Pooler per pool name, each built with the same populate and destroy callbacks. Fetch
 * and release calls go to the pooler matching the name an instance reports through GetPoolName.
 * Clear destroys every pooled item in every pool and then forgets all pools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes.Pool
{
    public class PoolManager<T> where T : IPoolable
    {
        Func<T, T> populateFunction;
        Action<T> destroyFunction;

        Dictionary<string, Pooler<T>> pools = new Dictionary<string, Pooler<T>>();

        public PoolManager(Func<T, T> populateFunction, Action<T> destroyFunction)
        {
            this.populateFunction = populateFunction;
            this.destroyFunction = destroyFunction;
        }

        public Pooler<T> Create(T instance)
        {
            Pooler<T> pooler = new Pooler<T>(instance, populateFunction, destroyFunction);
            // Dictionary.Add throws if a pool with this name already exists, so each name can be
            // created only once until Clear runs.
            pools.Add(instance.GetPoolName(), pooler);

            return pooler;

        }

        public T Fetch(string name)
        {
            return pools[name].Fetch();

        }

        public void Release(T instance)
        {
            pools[instance.GetPoolName()].Release(instance);
        }

        public bool Contains(string name)
        {
            return pools.ContainsKey(name);
        }

        public void Clear()
        {
            foreach(var pool in pools)
            {
                pool.Value.Clear();
            }

            pools.Clear();
        }
    }

}
