/*
 * Fills a row of rare fish gallery cards from the saved unique fish records, much like the boss
 * gallery but without sizes or catch dates. Start, UpdateElements and UpdateElement read
 * uniqueFishData from the current game data and pass it to each card's Init, which finds its
 * record and asks the window for text through GetConfig. EnableNotification remembers the newest
 * catch and shows two pulses. The next OnEnable hides them, scrolls to that card and resets the
 * stored type to Null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClickerFishing.Data;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class UniqueGalleryElement : GalleryElementBase
    {
        public UniqueFishManager.UniqueFishType type;

        public void Init( UniqueFishData data, UniqueGalleryWindow gallery )
        {
            Debug.Log( $"Fish datas: {data.datas.Count}" );

            // Every record is scanned, so the last one of this type wins. If none matches,
            // amountCaught keeps its earlier value.
            foreach (UniqueFishData.UniqueFishDataElement element in data.datas)
            {
                if (element.type == type)
                {
                    Debug.Log( $"{type} caught: {element.amountCaught}" );

                    amountCaught = element.amountCaught;
                }
            }

            // Below one catch the card shows as an unknown black silhouette. catchDateText is only
            // ever reset to "-" here and is never given a date.
            if (amountCaught < 1)
            {
                fishImage.color = Color.black;
                titleText.text = "???";
                descriptionText.text = "???";
                amountCaughtText.text = string.Empty;
                catchDateText.text = "-";
                locationText.text = "-";
            }
            else
            {
                // Name, description and location come from localisation keys on the config that
                // matches this type.
                UniqueFishUIConfigs.UniqueFishUIConfig config = gallery.GetConfig( type );

                titleText.text = Language.Get( config.nameKey );
                descriptionText.text = Language.Get( config.descriptionKey );
                locationText.text = Language.Get( config.locationKey );

                amountCaughtText.text = "x" + amountCaught;
                fishImage.color = Color.white;
            }
        }
    }

    public class UniqueGalleryWindow : GalleryWindowBase
    {
        public UniqueFishUIConfigs configs;
        public UniqueGalleryElement[] elements;
        public RectTransform content;

        public UniqueFishManager.UniqueFishType NewFishCaught { get; set; }

        void Start()
        {
            UniqueFishData data = Systems.Global.Instance.CurrentGameData.uniqueFishData;

            for (int i = 0; i < elements.Length; i++)
            {
                elements[ i ].Init( data, this );
            }
        }

        /// <summary>
        /// Unity calls OnEnable before Start on the first activation, so a pending scroll can run
        /// before the cards are filled; the scroll uses only card positions.
        /// </summary>
        void OnEnable()
        {
            title.text = Language.Get( "Rare_Title" );

            if (NewFishCaught != UniqueFishManager.UniqueFishType.Null)
            {
                notification.GetComponent<SimplePulse>().Hide();
                settingsNotification.GetComponent<SimplePulse>().Hide();

                NavigateTo( NewFishCaught );
                NewFishCaught = UniqueFishManager.UniqueFishType.Null;
            }
        }

        public virtual void EnableNotification( UniqueFishManager.UniqueFishType fishCaught )
        {
            notification.GetComponent<SimplePulse>().Show();
            settingsNotification.GetComponent<SimplePulse>().Show();

            NewFishCaught = fishCaught;
        }

        /// <summary>
        /// Refreshes just the first card of this type and re-reads the saved data on each call.
        /// </summary>
        public void UpdateElement( UniqueFishManager.UniqueFishType type )
        {
            UniqueFishData data = Systems.Global.Instance.CurrentGameData.uniqueFishData;

            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[ i ].type == type)
                {
                    elements[ i ].Init( data, this );
                    break;
                }
            }
        }

        public void UpdateElements()
        {
            UniqueFishData data = Systems.Global.Instance.CurrentGameData.uniqueFishData;

            for (int i = 0; i < elements.Length; i++)
            {
                elements[ i ].Init( data, this );
            }
        }

        /// <summary>
        /// The first config of this type wins. A missing type logs an error and yields a
        /// default-constructed config, so Init still gets an object.
        /// </summary>
        public UniqueFishUIConfigs.UniqueFishUIConfig GetConfig( UniqueFishManager.UniqueFishType type )
        {
            foreach (UniqueFishUIConfigs.UniqueFishUIConfig config in configs.configs)
            {
                if (config.type == type)
                {
                    return config;
                }
            }

            Debug.LogError( $"{nameof( UniqueGalleryWindow )}: Config data not found for type: {type}" );
            return new UniqueFishUIConfigs.UniqueFishUIConfig();
        }

        public void NavigateTo( UniqueFishManager.UniqueFishType type )
        {
            RectTransform target = null;

            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[ i ].type == type)
                {
                    target = elements[ i ].GetComponent<RectTransform>();
                    break;
                }
            }

            if (navigationTween != null)
            {
                navigationTween.Kill();
            }

            // Shifts content left by the card's x minus 351 over 0.5 s: a card at x 551 ends with
            // content at x -200. Y is tweened to 0.
            navigationTween = content.DOAnchorPos( -1f * ( new Vector2( target.anchoredPosition.x, 0f ) - new Vector2( 351f, 0f ) ), 0.5f );
        }
    }
}
