/*
 * Keeps reusable copies of prototype entities in pools keyed by the prototype's pool name.
 * Register records a prototype and makes count inactive copies. Fetch pops a free copy or
 * instantiates a new one, and Release pushes a copy back. Every copy is made by Create, which also
 * records its pool name, so Release accepts only entities this service made.
 */
using System.Collections.Generic;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// Pools of entities kept by their prototype's name. Register a prototype (with a few copies made
    /// ahead), Fetch a copy by that name, Release it when done. Copies live beside their prototype.
    /// </summary>
    public class PoolService : SystemServiceMonoBehavior
    {
        private Dictionary<string, Entity> originals = new Dictionary<string, Entity>();
        private Dictionary<string, Stack<Entity>> freeEntities = new Dictionary<string, Stack<Entity>>();
        /// <summary>
        /// Maps each copy to its pool name. Only Create fills it, so Release uses it to tell
        /// whether an entity belongs to a pool.
        /// </summary>
        private Dictionary<Entity, string> poolNames = new Dictionary<Entity, string>();

        public void Register(Entity original, int count)
        {
            if (original == null)
            {
                return;
            }
            string poolName = original.GetPoolName();
            // A second prototype with the same pool name is ignored, and so is its count.
            if (originals.ContainsKey(poolName))
            {
                return;
            }
            originals.Add(poolName, original);
            freeEntities.Add(poolName, new Stack<Entity>());
            for (int i = 0; i < count; i++)
            {
                Entity entity = Create(poolName);
                entity.gameObject.SetActive(false);
                freeEntities[poolName].Push(entity);
            }
        }

        public Entity Fetch(string poolName)
        {
            if (!originals.ContainsKey(poolName))
            {
                Debug.LogError("PoolService: no pool " + poolName);
                return null;
            }
            Entity entity = null;
            Stack<Entity> stack = freeEntities[poolName];
            // Unity's overloaded equality makes a destroyed copy compare equal to null, so such
            // copies are skipped.
            while (entity == null && stack.Count > 0)
            {
                entity = stack.Pop();
            }
            if (entity == null)
            {
                entity = Create(poolName);
            }
            entity.OnPoolFetch();
            return entity;
        }

        public void Release(Entity entity)
        {
            string poolName;
            if (entity == null || !poolNames.TryGetValue(entity, out poolName))
            {
                return;
            }
            // A copy that is already on the free stack is not pushed again, so two callers can't
            // fetch the same copy.
            if (freeEntities[poolName].Contains(entity))
            {
                return;
            }
            entity.OnPoolRelease();
            freeEntities[poolName].Push(entity);
        }

        private Entity Create(string poolName)
        {
            Entity original = originals[poolName];
            Entity entity = Instantiate(original, original.transform.parent);
            poolNames.Add(entity, poolName);
            return entity;
        }
    }
}
