using System.Collections;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing
{

    public class FishingRod : MonoBehaviour
    {
        public Transform fishEffectSpawnPoint;
        [SerializeField] private decimal _fishPerTap = 1; //[SerializeField] keeps it private but lets you see it in the inspector
        private decimal tempFishPerTap;
        public decimal FishPerTap { get { return _fishPerTap; } set { _fishPerTap = value; } }
        public float priceMultiplier = 1.25f;
        private bool tempFishActive;

        //Instance vars
        private Bobber _bobber;
        private AudioSource _audioSource;
        private decimal fishSurplus = 0;

        /// <summary>
        /// Must run before CatchFish, which uses _bobber and _audioSource without null checks.
        /// </summary>
        public void Initialize()
        {
            _bobber = GetComponentInChildren<Bobber>();
            _audioSource = GetComponent<AudioSource>();
        }

        // Called when the player taps the fishing line.
        public void CatchFish()
        {
            // Starts a coroutine on this component, so it stops if the rod is disabled or
            // destroyed mid-spawn.
            StartCoroutine(SpawnFishEffect(1));
            // Make the bobber jump and spawn the fish effect.
            _bobber.Jump();

            decimal fishToGain = CalculateFishToGain(); //Use as a counter

            UIManager.Instance.ShowFishCollectedByTap(fishToGain);

            // Add the fish to the player's total resources.
            Systems.Globals.Instance.GameManager.AddFish(fishToGain);

            Systems.Globals.Instance.AudioManager.PlayAudio(_audioSource, Audio.AudioManager.SFXType.Tap);
        }

        private decimal CalculateFishToGain()
        {
            decimal fish = 0;
            // The rate is read from GameManager each tap, not from this rod's own _fishPerTap
            // field.
            fish = Systems.Globals.Instance.GameManager.FishPerTap;
            // Only the fractional part of each tap's reward is banked in fishSurplus, so a rate of
            // 1.4 gives 1, 1, 2 fish over three taps (surplus 0.4, 0.8, then 1.2 pays out one and
            // leaves 0.2).
            decimal fishFloored = decimal.Floor(fish); //Remove the decimals, store them in fishSurplus
            fishSurplus += (fish - fishFloored);
            fish = fishFloored;

            //Add leftover decimals onto the reward
            if (fishSurplus >= 1)
            {
                // fishSurplus is below 2 here, so rounding always yields 1 and the remainder stays
                // in [0, 1).
                decimal extraFish = decimal.Round(fishSurplus);
                fish += extraFish;
                fishSurplus -= extraFish;
            }

            return fish;
        }

        public IEnumerator SpawnFishEffect(int amount)
        {
            // Each pooled effect is spaced 0.05 s apart; an amount of 0 or less spawns nothing.
            for (int i = 0; i < amount; i++)
            {
                Transform effect = Systems.Globals.Instance.Pools.FishEffectPool.GetPooledObject();
                effect.transform.position = fishEffectSpawnPoint.position;
                effect.gameObject.SetActive(true);

                yield return new WaitForSeconds(0.05f);
            }      
        }

        public void ToggleDevFish()
        {
            tempFishActive = !tempFishActive;
            if(tempFishActive) //Activate cheats
            {
                tempFishPerTap = _fishPerTap;
                _fishPerTap = 100000000000000000000000000m;
            }
            else //deactivate cheats, set fishPerTap to original value
            {
                _fishPerTap = tempFishPerTap; 
            }
        }
    }
}
