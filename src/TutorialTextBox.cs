/*
 * Tutorial popup with no behaviour of its own beyond what TutorialPopup provides.
 */
using UnityEngine;
using TMPro;

public class TutorialTextBox : TutorialPopup
{
}
