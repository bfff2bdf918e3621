using UnityEngine;

// Plays the host's part: starts the game at its launch scene, runs the frames, taps the logo, then Play,
// and prints what the game does (its log lines, the scenes loaded, modules entered, sounds, URLs).
public static class Program
{
    public static void Main()
    {
        EngineHost.Reset();
        EngineHost.echo = true;
        HomeScenes.Register();

        EngineHost.LoadScene("LaunchPage");
        EngineHost.Run(10f);

        System.Console.WriteLine("-- tap the logo");
        EngineHost.Tap(HomePageManager.Instance.logoAnimator.gameObject);
        EngineHost.Run(2f);

        System.Console.WriteLine("-- tap Play");
        HomePageManager.Instance.OnClickPlay();
        EngineHost.Run(2f);
        System.Console.WriteLine("-- the game asked for scene \"StoryPage\", which this example does not build");
    }
}
