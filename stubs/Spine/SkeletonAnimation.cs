// Stand-in for Spine's Unity runtime (Spine.Unity): a skeleton animation that only records the animation it was set to play.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        // The animation asked to play; nothing is drawn.
        public string AnimationName;
    }
}
