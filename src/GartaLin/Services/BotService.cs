using GartaLin.Classes;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Services
{
    /// <summary>
    /// Debug auto-player (console command "ai"): while it is on, it orders one of the jobs the
    /// level offers to a bot every interval, as a player's click would.
    /// </summary>
    public class BotService : SystemServiceMonoBehavior
    {
        public float interval = 1.0f;

        private bool isBotEnabled;
        private Timer timer;

        public void Toggle(bool enabled)
        {
            isBotEnabled = enabled;
            timer = new Timer(interval, -1);
            Debug.Log("Bot " + (enabled ? "enabled" : "disabled"));
        }

        public void Update()
        {
            if (!isBotEnabled || !uFrameKernel.IsKernelLoaded || !timer.Tick())
            {
                return;
            }

            // Like a player, the bot orders only while no window or pause holds the input.
            InputService inputService = uFrameKernel.Container.Resolve<InputService>();
            TaskService taskService = uFrameKernel.Container.Resolve<TaskService>();
            if (taskService == null || inputService == null || inputService.GetCurrentFrame() != null)
            {
                return;
            }

            foreach (ResourceMapEntity entity in FindObjectsOfType<ResourceMapEntity>())
            {
                if (entity.IsWorkAvailable() && entity.IsWorkAvailableForBot() && taskService.GetTaskForTarget(entity) == null && taskService.TryPushTask(entity))
                {
                    return;
                }
            }
        }
    }
}
