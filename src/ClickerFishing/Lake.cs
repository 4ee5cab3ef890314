/*
 * A ScriptableObject asset, made from the editor's asset menu, that holds one lake's settings: its
 * level number, a name key, tile counts, a unique fish type, a boss type, a rain prefab and audio
 * clips.
 */
namespace ClickerFishing
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "New Lake", menuName = "Create/New Lake", order = 3)]
    public class Lake : ScriptableObject
    {
        public int level;
        public string nameKey;

        public int tileCount;
        public int goldTiles;
        public int rockTiles;
        public bool randomMiddle;

        public UniqueFishManager.UniqueFishType uniqueFish;
        public BossEvent.BossType bossType;

        public Transform rainPrefab;
        public AudioClip ambianceAudio;
        public AudioClip rainAudio;
        public AudioClip rainDropsAudio;
        public AudioClip rainPerksAudio;
        public AudioClip rainToolsAudio;
    }
}
