using System.Collections;
using System.Collections.Generic;
using Common.States;
using UnityEngine;
using Xunit;

public class StateMachineTests : World
{
    /// <summary>A component driving its machine from Update, as the camera controllers and tutorials do.</summary>
    class Machine : StateMachineUser
    {
        protected override string Name { get { return "Test"; } }
        public void Begin(IState state) { EnableStateMachine(state); }
        public void End() { DisableStateMachine(); }
        void Update() { UpdateStateMachine(); }
    }

    class Waiting : StateBase
    {
        readonly List<string> log;
        readonly float seconds;
        readonly IState next;

        public Waiting(List<string> log, float seconds, IState next) { this.log = log; this.seconds = seconds; this.next = next; }

        public override void Start() { log.Add("start " + seconds); }
        public override void Cleanup() { log.Add("cleanup " + seconds); }

        public override IEnumerator DoWork()
        {
            yield return WaitSecond.Wait(seconds);
            log.Add("waited " + seconds + " at " + Time.time.ToString("0.00"));
            // Setting NextGameState at the end of DoWork makes the machine clean this state up and
            // start the next; null leaves no next state.
            NextGameState = next;
        }
    }

    [Fact]
    public void AStateWorksThroughThePlayerLoopThenHandsOnToTheNextUntilTheMachineIsStopped()
    {
        var log = new List<string>();
        var machine = new GameObject("machine").AddComponent<Machine>();
        // The chain runs 0.5 s, then 1 s, then 100 s; the last wait outlasts the run, so only End
        // stops it.
        machine.Begin(new Waiting(log, 0.5f, new Waiting(log, 1f, new Waiting(log, 100f, null))));

        PlayerLoop.RunUntil(() => log.Count == 7, 200);
        // Each wait ends on a frame after its time has passed. The second state starts near 0.52
        // and logs at 1.54, a little over one second later.
        Assert.Equal(new[] { "start 0.5", "waited 0.5 at 0.52", "cleanup 0.5", "start 1", "waited 1 at 1.54", "cleanup 1", "start 100" }, log);

        // A stopped machine ends its current state's work and cleans it up.
        machine.End();
        PlayerLoop.Run(5);
        Assert.Equal("cleanup 100", log[log.Count - 1]);
        Assert.Equal(8, log.Count);
    }

    [Fact]
    public void TheOrthographicCameraWaitsAfterItsStartAndThenCarriesOutAForcedMove()
    {
        var go = new GameObject("camera");
        // Inactive while its fields are set, so the camera, zoom limits and bounds are in place
        // when the controller starts on activation.
        go.SetActive(false);
        var controller = go.AddComponent<Common.CameraManagement.Orthogonal.OrthoCameraController>();
        controller.Camera = go.AddComponent<Camera>();
        controller.MinZoom = 2;
        controller.MaxZoom = 6;
        controller.XYBounds = new Rect(-50, -50, 100, 100);
        go.SetActive(true);
        PlayerLoop.Run(5);

        controller.MoveTo(new Vector3(10, 5, 0));
        // RunUntil's result is true here only if the forced move ended within the run.
        Assert.True(PlayerLoop.RunUntil(() => !controller.IsForceMove, 200));
        Assert.Equal(10, controller.Position.x, 3);
        Assert.Equal(5, controller.Position.y, 3);
    }
}
