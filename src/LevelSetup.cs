/*
 * Component on each lake prefab that exposes its chestSpawnPoint transform.
 */
using UnityEngine;

public class LevelSetup : MonoBehaviour
{
   public Transform chestSpawnPoint;
}
