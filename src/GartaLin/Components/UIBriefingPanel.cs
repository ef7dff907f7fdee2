/*
 * Mission briefing window that fills in a header, a description and up to one goal per slot. It
 * fades in and pushes a "ui-briefing" input context. Close publishes BriefingEndEvent, hides the
 * window, pops the context and runs the stored callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;
using uFrame.Kernel;
using System;

namespace GartaLin.Components
{
	public class BriefingEndEvent {}

	public class UIBriefingPanel : BaseWindow
	{
		private InputService inputService;

		private Action closeCallback;

		public override void Awake ()
		{
			base.Awake();
		}

		public override void KernelLoaded ()
		{
			base.KernelLoaded();
			// The input service is resolved here, so Show and Hide depend on the kernel having
			// loaded.
			inputService = uFrameKernel.Container.Resolve<InputService>();
			gameObject.SetActive(false);
		}

		public override void Show ()
		{
			gameObject.SetActive(true);
			group.alpha = 0f;
			// iTween sends OnAlphaUpdate with values from 0 to 1 over 0.2 seconds to fade the
			// group in.
			iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",1,"onupdate","OnAlphaUpdate","time",0.2f));
			group.interactable = true;
			group.blocksRaycasts = true;
			inputService.Push("ui-briefing");
		}

		public void ShowWithCallback(Action callback, string header, string description, string[] goals){
			closeCallback = callback;
			transform.Find("main_container/header_text").GetComponentInChildren<Text>(true).text = header;
			transform.Find("main_container/container/discription").GetComponentInChildren<Text>(true).text = description;
			Transform goalsContainer = transform.Find("main_container/container/goals");
			// With 3 goal slots and 2 goals, slots 0–1 are shown and filled and slot 2 is hidden.
			// Goals beyond the slot count are dropped.
			for (int i = 0; i < goalsContainer.childCount; i++)
			{
				if(i < goals.Length){
					goalsContainer.GetChild(i).gameObject.SetActive(true);
					goalsContainer.GetChild(i).GetComponentInChildren<Text>(true).text = goals[i];
				}
				else{
					goalsContainer.GetChild(i).gameObject.SetActive(false);
				}
			}
			Show();
		}

		public override void Hide ()
		{
			iTween.Stop(gameObject);
			group.alpha = 0f;
			group.interactable = false;
			this.group.blocksRaycasts = false;
			// This balances the Push in Show, so each Show needs exactly one Hide.
			inputService.Pop();
		}

		public void Close(){
			Publish(new BriefingEndEvent());
			SoundManager.GetInstance().PlaySound("assign");
			Hide();
			// The callback is cleared after it runs, so a second Close does not invoke it again.
			if(this.closeCallback != null){
				this.closeCallback();
				this.closeCallback = null;
			}
		}
	}
}
