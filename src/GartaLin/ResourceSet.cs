/*
 * Totals resource counts by type, summing entries of the same type.
 */
using System;
using System.Collections.Generic;

namespace GartaLin
{
    public class ResourceSet
    {
        Dictionary<Resource.eType, int> resources = new Dictionary<Resource.eType, int>();

        public ResourceSet()
        {
        }

        public ResourceSet(Resource[] stack)
        {
            for (int i = 0; i < stack.Length; i++)
            {
                AddResource(stack[i]);
            }
        }

        public void AddResource(Resource resource)
        {
            if (!resources.ContainsKey(resource.Type))
            {
                resources.Add(resource.Type, 0);
            }

            // New types start at 0 before adding, so type A 2, type A 3 and type B 1 give A 5 and
            // B 1.
            resources[resource.Type] += resource.Count;
        }


    }
}
