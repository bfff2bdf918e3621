/*
 * Component with empty Start, Update and Init. The page manager calls Init only while it is
 * enabled.
 */
using UnityEngine;

public class MakeCakeStoryController : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void Init()
    {

    }



}
