/*
 * Declares an empty script, so the component adds no behaviour.
 */
using UnityEngine;

public class CamModeUnlockedtext : MonoBehaviour
{
}
