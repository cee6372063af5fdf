using UnityEngine;

// Its callers only switch it on and off through enabled.
public class SeekerChildMovement : MonoBehaviour
{
}
