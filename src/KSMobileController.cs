/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class KSMobileController : MonoBehaviour
{

}
