// The robot a scene builds from a configuration.
using System.Collections;
using UnityEngine;
using Xunit;

public class RobotTests
{
    // Waits on CreateRobot as DanceScene does and reads the callback's result right after.
    class RobotWaiter : MonoBehaviour
    {
        public RobotController seen;
        public bool done;

        IEnumerator Start()
        {
            RobotController loaded = null;
            yield return RobotController.CreateRobot("PlayerRobot", new RobotConstructorUtil.Configuration("RobotB-Boy"), true, c => loaded = c);
            seen = loaded;
            done = true;
        }
    }

    [Fact]
    public void CreateRobotCallsBackWithTheNamedControllerBeforeItsCoroutineEnds()
    {
        TestEngine.Start();
        var waiter = new GameObject("waiter").AddComponent<RobotWaiter>();

        Assert.True(Engine.RunUntil(() => waiter.done, 5));
        Assert.NotNull(waiter.seen);
        Assert.Equal("PlayerRobot", waiter.seen.name);
        Assert.Same(waiter.seen.robot, waiter.seen.GetComponent<Robot>());
        // Each slot's model is missing here, so each part is a placeholder named for its slot.
        Assert.Equal("Torso", waiter.seen.robot.GetTorsoTransform().name);
        Assert.Single(waiter.seen.robot.GetParticlePoint("arm_left"));
        Assert.Empty(Engine.Errors);
    }
}
