// Stand-in for the maker's UI particle renderer: records that it played; nothing is drawn.
using UnityEngine;

public class Particle2DUGUI : MonoBehaviour
{
    // How many times Play() was called.
    public int playCount;

    public void Play()
    {
        playCount++;
    }
}
