using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>One short test a job of ../shared/jobs.md, through the real scenes.</summary>
    public class JobTests
    {
        [Fact]
        public void Boot_CreatesGlobalsPlaysTheBootTrackFadesBothLogosAndOpensTheMainMenu()
        {
            using var play = new Play();
            play.Do("wait 0.5");
            GameObject globals = Find("Globals");
            Assert.NotNull(globals.GetComponent<SharedData>().AudioObject);
            Assert.NotNull(globals.GetComponent<ExternalBackButtonMonitor>());
            Assert.True(Sprite("Logo 1 Art").color.a > 0);
            play.Do("wait 2.5");
            Assert.Null(Find("Logo 1"));
            play.Do("wait 0.5");
            Assert.True(Sprite("Logo 2 Art").color.a > 0);
            play.ToMainMenu();
            Assert.Equal("Standard", Text("Standard"));
            Assert.Equal(new[] { "scene: Splashes", "sound: CygnusLoop1", "scene: MainMenu" },
                play.Log.Where(l => l.StartsWith("scene:") || l.StartsWith("sound:")));
        }

        [Fact]
        public void Boot_StartingInAnotherSceneGoesBackThroughTheSplashes()
        {
            using var play = new Play(scene: "Game");
            Assert.Equal(new[] { "scene: Game", "scene: Splashes" }, play.Log);
            play.ToMainMenu();
            Assert.True(Shown("Standard"));
        }
    }
}
