using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Components;
using UniRx;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// Throws a bonus star (a pooled StarResourceEntity) from a finished object. Its kind is picked
    /// at random among those that have a counter in this level: score always, level time when the
    /// clock keeps stars, day time when the level has a day, spell points when the spell panel is
    /// there. A star that is collected or fades comes back through ReturnStar.
    /// </summary>
    public class StarGeneratorService : SystemServiceMonoBehavior
    {
        public StarResourceEntity original;

        [Inject] public PoolService poolService;
        [Inject] public LevelTimeService levelTimeService;

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original, 1);

            this.OnEvent<ThrowStarsCmd>().Subscribe(x => Throw(x.position));
        }

        public void Throw(Vector3 position)
        {
            StarResourceEntity star = poolService.Fetch(original.GetPoolName()) as StarResourceEntity;
            if (star == null)
            {
                return;
            }
            var types = GetStarTypes();
            star.starType = types[Random.Range(0, types.Count)];
            star.DropFrom(position);
        }

        public void ReturnStar(StarResourceEntity star)
        {
            poolService.Release(star);
        }

        private List<StarResourceEntity.eStarType> GetStarTypes()
        {
            var types = new List<StarResourceEntity.eStarType> { StarResourceEntity.eStarType.SCORE };
            if (levelTimeService != null && levelTimeService.HasStarTime())
            {
                types.Add(StarResourceEntity.eStarType.TIME);
            }
            if (levelTimeService != null && levelTimeService.HasDayTime())
            {
                types.Add(StarResourceEntity.eStarType.DAYTIME);
            }
            if (FindObjectOfType<UISpellPanel>() != null)
            {
                types.Add(StarResourceEntity.eStarType.SPELL);
            }
            return types;
        }
    }
}
