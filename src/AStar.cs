/*
 * Empty component that adds no fields or behaviour to its GameObject.
 */
using UnityEngine;
using Pathfinding;

public class AStar : MonoBehaviour
{
}
