/*
 * Plays pooled particle effects by name and returns each to the pool when it is done. Setup
 * registers the originals with the pool and maps PlayFXCmd and StopFxCmd events to Play and
 * ForceStopByOwner. Each Play runs its own coroutine that fetches an instance, emits for the
 * timeout or until stopped, waits for remaining particles, then releases it. currentList holds the
 * running instances so stop requests can reach them by owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    public class FXService : SystemServiceMonoBehavior
    {
        public FXEntity[] originals;

        [Inject] public PoolService poolService;

        private List<FXEntity> currentList = new List<FXEntity>();


        public override void Setup()
        {
            base.Setup();

            for (int i = 0; i < originals.Length; i++)
            {
                poolService.Register(originals[i], 1);
            }

            this
                .OnEvent<PlayFXCmd>()
                .Subscribe(x =>
                    {
                        this.Play(x.fxName, x.position, x.timeout, x.owner);
                    });

            this
                .OnEvent<StopFxCmd>()
                .Subscribe(x =>
                {
                    ForceStopByOwner(x.owner);
                });
        }

        public void Play(string fxName, Vector3 position, float timeout = -1f, Entity owner = null)
        {
            StartCoroutine(_Play(fxName, position, timeout, owner));
        }

        public void ForceStopByOwner(Entity owner)
        {
            // Sets stopFlag on every running effect with this owner; a null owner matches effects
            // played without one.
            for (int i = 0; i < currentList.Count; i++)
            {
                if (currentList[i].owner == owner)
                {
                    currentList[i].stopFlag = true;
                }
            }
        }

        public IEnumerator _Play(string fxName, Vector3 position, float timeout, Entity owner)
        {
            // Fetches by pool name; the cast gives null if the pooled object is not an FXEntity.
            FXEntity instance = poolService.Fetch(fxName) as FXEntity;
            instance.owner = owner;
            instance.transform.position = position;
            instance.StartEmission();

            currentList.Add(instance);

            // With timeout 2, emission runs for about 2 seconds of frame time, or less if stopFlag
            // is set, before StopEmission.
            if (timeout > 0)
            {
                while ((timeout > 0) && (!instance.stopFlag))
                {
                    timeout -= Time.deltaTime;

                    yield return null;
                }

                instance.StopEmission();
            }
            else
            {
                // Without a timeout the effect keeps emitting; after a short wait, the loop below
                // runs while it reports IsPlaying.
                yield return new WaitForSeconds(0.2f);
            }

            float warnTime = 0;

            // Waits for remaining particles, stopping emission on request; after 60 seconds it
            // logs and releases the instance anyway.
            while (instance.IsPlaying())
            {
                if (instance.stopFlag)
                {
                    instance.StopEmission();
                }

                warnTime += Time.deltaTime;

                if (warnTime > 60)
                {
                    Debug.Log("Force stop: " + fxName);
                    break;
                }
                yield return null;
            }

            currentList.Remove(instance);

            poolService.Release(instance);
        }
    }
}
