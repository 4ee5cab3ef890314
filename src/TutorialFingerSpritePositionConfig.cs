/*
 * Holds scene transforms, set in the Inspector, that mark where the tutorial finger sprite goes.
 */
using UnityEngine;

public class TutorialFingerSpritePositionConfig : MonoBehaviour
{
    public Transform tappingStartPos;
    public Transform swipeUpperPos, swipeLowerPos;
    public Transform gridSlotPos;
    public Transform toolViewButtonPos;
    public Transform autorodUpgradePos;
} 
