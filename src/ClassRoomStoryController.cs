/*
 * Story hook for the classroom level, with an empty Init and empty update methods.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ClassRoomStoryController : MonoBehaviour {

	void Start () {
		
	}

	void Update () {
		
	}

    public void Init()
    {
    }
}
