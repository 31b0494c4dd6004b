// Stand-in for SpriteManager 2's SpriteManager, written for this project: a marker component (no batching without a renderer).
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
}
