/*
 * Shows a second background while the player owns the Fishpocalypse perk. On start it scans the
 * player's perk list and turns that background on if any Fishpocalypse perk has a level above
 * zero. StartEffect and StopEffect only switch the background object on and off. A coroutine also
 * fades the background sprite in and the regular UI image out, frame by frame.
 */
using ClickerFishing.Systems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ClickerFishing
{
    public class FishpocalypseEffect : MonoBehaviour
    {

        /// <summary>
        /// StartEffect and StopEffect switch this object on and off, and CrossfadeBackgrounds fades
        /// its SpriteRenderer.
        /// </summary>
        [SerializeField] private Transform fishpocalypseBackground;
        [SerializeField] private Transform regularBackground;

        // Start is called before the first frame update
        void Start()
        {
            List<PerkBase> perks = Globals.Instance.Player.PerkManager.playerPerks;
            for(int i = perks.Count-1; i >= 0; i--) {
                if(perks[i] is Fishpocalypse && perks[i].CurrentLevel > 0) {
                    StartEffect(false);
                }
            }
        }

        public void StartEffect(bool fade = false) {

            fishpocalypseBackground.gameObject.SetActive(true);

        }


        public void StopEffect() {

            fishpocalypseBackground.gameObject.SetActive(false);

        }

        /// <summary>
        /// crossfade backgrounds
        /// </summary>
        IEnumerator CrossfadeBackgrounds() {
            float eventTime = Time.time;
            var fishpocalypseImage = fishpocalypseBackground.GetComponent<SpriteRenderer>();
            var regularImage = regularBackground.GetComponent<Image>();

            while (fishpocalypseImage.color.a < 1f && regularImage.color.a > 0f) {
                float distCovered = (Time.time - eventTime);
                // The lerp factor is elapsed seconds divided by 255, so it grows slowly. The loop
                // ends once the sprite reaches full alpha or the image reaches zero alpha.
                float fracDist = distCovered / 255f;

                fishpocalypseImage.color = Color.Lerp(fishpocalypseImage.color, new Color(fishpocalypseImage.color.r, fishpocalypseImage.color.g, fishpocalypseImage.color.b, 255f), fracDist);
                regularImage.color = Color.Lerp(regularImage.color, new Color(regularImage.color.r, regularImage.color.g, regularImage.color.b, 0f), fracDist);
                yield return null; 
            }
        }
    }
}
