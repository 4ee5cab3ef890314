/*
 * Draws a two-point line from pathStart to pathTarget with a LineRenderer, picking a material by
 * whether travel is allowed, and scrolls the texture to animate it. OnEnable reads the level from
 * the parent WorldMapButton. Earlier levels get a backward path that animates only with
 * MemoryLane, the current level gets a forward animated path once no slots remain to move, and any
 * other level gets no points.
 */
namespace ClickerFishing.UI
{
    using UnityEngine;
	using System.Collections.Generic;
    using ClickerFishing.Systems;

    [RequireComponent(typeof(LineRenderer))]
    public class WorldMapPath : MonoBehaviour
    {
        public bool animatePath;
        public bool animateForward;

        public Transform pathStart;
        public Transform pathTarget;

        public AnimationCurve pathCurve;

        public float pointInterval;

        [SerializeField] private Material canTravelMaterial;
        [SerializeField] private Material cantTravelMaterial;

		private LineRenderer _lineRenderer;
        private List<Vector3> _pathPoints;

        private void Awake()
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }

        private void LateUpdate()
        {
            if (animatePath)
            {
                // Shifts the texture by one unit per second; animateForward only flips the sign of
                // the scroll.
                _lineRenderer.material.mainTextureOffset += new Vector2((animateForward ? -1 : 1) * Time.deltaTime, 0f);
            }
        }

        private void OnEnable()
        {
            int level = GetComponentInParent<WorldMapButton>().Level;
            if (level < Globals.Instance.LevelManager.currentLevel)
            {
                // Without MemoryLane the path is drawn with the can't-travel material and stays
                // still.
                CreatePath(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.MemoryLane) > 0, false);
            }
            else if (level == Globals.Instance.LevelManager.currentLevel && Globals.Instance.GridManager.SlotsRequiredToMove <= 0)
            {
                CreatePath(true, true);
            }
            else
            {
                // Zero positions leaves nothing drawn for levels that cannot be reached yet.
                _lineRenderer.positionCount = 0;
            }
        }

        public void CreatePath(bool canTravel, bool forward)
        {
            animatePath = canTravel;
            animateForward = forward;

            _pathPoints = new List<Vector3>();

            // Both ends are stored in this object's local space.
            _pathPoints.Add(transform.InverseTransformPoint(pathStart.position));
            _pathPoints.Add(transform.InverseTransformPoint(pathTarget.position));

            _lineRenderer.material = canTravel ? canTravelMaterial : cantTravelMaterial;
            _lineRenderer.positionCount = _pathPoints.Count;
            _lineRenderer.SetPositions(_pathPoints.ToArray());
        }
    }
}
