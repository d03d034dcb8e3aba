/*
 * An empty MonoBehaviour: it adds no fields, methods or Unity callbacks.
 */
using UnityEngine;

public class SceneBorderCollider : MonoBehaviour
{
}
