// Stand-in for NGUI's UISpriteAnimation (the real plug-in is not available): there are no frames to step.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    public void Play()
    {
    }
}
