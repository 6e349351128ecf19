using System;
using System.Linq;
using UnityEngine;
using Unity.MLAgents.Sensors;
using Xunit;

// One class, so the tests run one at a time over the stand-ins' static scene and keys.
public class MainTests
{
    // As the host builds and starts it.
    private readonly main agent = Program.Build();

    private void Call(string method, params object[] args) => Program.Call(agent, method, args);

    private float Act(int action) => Program.Act(agent, action);

    private GameObject[] Targets(string tag) => tag == "target_good" ? agent.targets_good : agent.targets_bad;

    private static void AssertOnPlane(GameObject target)
    {
        Vector3 at = target.transform.position;
        // 4.5 is half the plane, 5, less half a target, 0.5, so each target lies wholly within the
        // plane.
        Assert.True(Math.Abs(at.x) <= 4.5f && at.y == 0.5f && Math.Abs(at.z) <= 4.5f);
    }

    [Fact]
    public void StartSpawnsSixNamedTargetsOfEachKindOnThePlane()
    {
        foreach (string tag in new[] { "target_good", "target_bad" })
        {
            for (int i = 0; i < 6; i++)
            {
                Assert.Contains(Targets(tag)[i], GameObject.FindGameObjectsWithTag(tag));
                Assert.Equal(i.ToString(), Targets(tag)[i].name);
                AssertOnPlane(Targets(tag)[i]);
            }
        }
    }

    [Fact]
    public void EpisodeBeginResetsTheAgentAndMovesTheTargets()
    {
        Rigidbody body = agent.GetComponent<Rigidbody>();
        agent.transform.position = body.velocity = body.angularVelocity = new Vector3(3f, -2f, 1f);
        agent.transform.eulerAngles = new Vector3(0f, 40f, 0f);
        GameObject[] targets = agent.targets_good.Concat(agent.targets_bad).ToArray();
        Array.ForEach(targets, target => target.transform.position = new Vector3(50f, 50f, 50f));

        agent.OnEpisodeBegin();

        Assert.Equal(new Vector3(0f, 0.5f, 0f), agent.transform.position);
        Assert.Equal(Vector3.zero, agent.transform.eulerAngles);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(Vector3.zero, body.angularVelocity);
        Array.ForEach(targets, AssertOnPlane);
    }

    [Fact]
    public void ActionsMoveOrTurnTheAgentAndEachStepCosts()
    {
        // -0.015 is the cost of a plain step; action 0 moves 0.5 along forward, which at yaw 0 is
        // +z.
        Assert.Equal(-0.015f, Act(0));
        Assert.Equal(new Vector3(0f, 0f, 0.5f), agent.transform.position);
        Act(2);
        Assert.Equal(10f, agent.transform.eulerAngles.y);
        Act(3);
        Act(1);
        // Actions 3 and 1 undo 2 and 0, a turn of -10 and a move of -0.5; action 4 then leaves the
        // agent where it is.
        Assert.Equal(Vector3.zero, agent.transform.position);
        Assert.Equal(Vector3.zero, agent.transform.eulerAngles);
        Act(4);
        Assert.Equal(Vector3.zero, agent.transform.position);
    }

    [Theory]
    [InlineData("target_good", 5f)]
    [InlineData("target_bad", -5f)]
    public void MeetingATargetReplacesItInItsSlotAndScoresTheNextAction(string tag, float reward)
    {
        GameObject met = Targets(tag)[2];

        Call("OnTriggerEnter", met.GetComponent<Collider>());

        Assert.DoesNotContain(met, GameObject.FindGameObjectsWithTag(tag));
        Assert.Contains(Targets(tag)[2], GameObject.FindGameObjectsWithTag(tag));
        Assert.Equal("2", Targets(tag)[2].name);
        // Getting exactly 5 or -5, not that less 0.015, shows the met target's score replaces the
        // step cost on the next action; the action after that is back to the plain cost.
        Assert.Equal(reward, Act(4));
        Assert.Equal(-0.015f, Act(4));
    }

    [Fact]
    public void FallingEndsTheEpisodeWithAPenaltyForEachGoodTargetMet()
    {
        Call("OnTriggerEnter", agent.targets_good[0].GetComponent<Collider>());
        Call("OnTriggerEnter", agent.targets_good[1].GetComponent<Collider>());
        // x 5.5 is past the plane's edge at 5, and y is below the start height of 0.5.
        agent.transform.position = new Vector3(5.5f, -0.1f, 0f);

        Assert.Equal(-15f, Act(4));
        Assert.Equal(1, agent.CompletedEpisodes);
        Assert.Equal(new Vector3(0f, 0.5f, 0f), agent.transform.position);
        agent.transform.position = new Vector3(5.5f, -0.1f, 0f);
        // With none met since the reset, the fall gives -10, so the two good targets met before
        // added -5.
        Assert.Equal(-10f, Act(4));
    }

    [Fact]
    public void TheEpisodeEndsOnAction501()
    {
        Act(4);
        // OnEpisodeBegin restarts the count of actions, so the action before it does not bring the
        // end nearer.
        agent.OnEpisodeBegin();
        for (int i = 0; i < 500; i++)
        {
            Act(4);
        }
        Assert.Equal(0, agent.CompletedEpisodes);
        Act(4);
        Assert.Equal(1, agent.CompletedEpisodes);
    }

    [Fact]
    public void ObservationsArePositionThenRotation()
    {
        agent.OnEpisodeBegin();
        Act(2);
        VectorSensor sensor = new VectorSensor();

        agent.CollectObservations(sensor);

        Quaternion rotation = agent.transform.rotation;
        // Act(2) only turns, so the three position values of the start pose come before the four
        // of the rotation.
        Assert.Equal(new[] { 0f, 0.5f, 0f, rotation.x, rotation.y, rotation.z, rotation.w }, sensor.Values);
    }

    [Fact]
    public void EachArrowKeyGivesItsActionAndLeftWins()
    {
        KeyCode[] keys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow };
        float[] action = { -1f };
        for (int i = 0; i < 4; i++)
        {
            Input.held.Clear();
            Input.held.Add(keys[i]);
            agent.Heuristic(action);
            Assert.Equal(i, action[0]);
        }
        // With every arrow held, Left's action 3 is the one left in place.
        Input.held.UnionWith(keys);
        agent.Heuristic(action);
        Assert.Equal(3f, action[0]);
    }
}
