/*
 * Request is static and has an empty body, so calling it does nothing.
 */
using UnityEngine;

public class iOSReviewRequest : MonoBehaviour {
    public static void Request()
    {
    }
}
