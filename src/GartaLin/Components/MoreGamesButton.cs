using UnityEngine;

namespace GartaLin.Components
{
    /// <summary>
    /// The "more games" banners: each link button shows one game of the promo list once
    /// PromoService has loaded it (PromoService sends PromoInit); banners without a game stay hidden.
    /// </summary>
    public class MoreGamesButton : MonoBehaviour
    {
        public UIGameLinkButton[] banners;

        private void Start()
        {
            if (PromoService.instance != null && PromoService.instance.isReady)
            {
                PromoInit();
            }
            else
            {
                for (int i = 0; i < banners.Length; i++)
                {
                    banners[i].gameObject.SetActive(false);
                }
            }
        }

        public void PromoInit()
        {
            PromoService.GameDefinition[] games = PromoService.instance.gameDefinitions;
            for (int i = 0; i < banners.Length; i++)
            {
                bool hasGame = i < games.Length;
                banners[i].gameObject.SetActive(hasGame);
                if (hasGame)
                {
                    banners[i].url = games[i].link;
                    banners[i].SetupTexture(games[i].loadedTexture);
                }
            }
        }
    }
}
