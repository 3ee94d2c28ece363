/*
 * An empty component with no state or behaviour.
 */
using UnityEngine;

public class Looper : MonoBehaviour
{
  
}
