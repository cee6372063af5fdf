using UnityEngine;

// Its callers only switch it on and off through enabled.
public class yooeffect2 : MonoBehaviour
{
}
