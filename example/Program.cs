// Plays the host's part for main, the engine's and the trainer's: one decision a line of input.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Unity.MLAgents.Sensors;

public static class Program
{
    // The scene, then Start.
    public static main Build()
    {
        GameObject body = new GameObject();
        body.AddComponent<Rigidbody>();
        main agent = body.AddComponent<main>();
        agent.plane_size = 10f;
        agent.target_size = 1f;
        agent.target_good_prefab = new GameObject { tag = "target_good" };
        agent.target_bad_prefab = new GameObject { tag = "target_bad" };
        Call(agent, "Start");
        return agent;
    }

    // The engine calls the private Start and OnTriggerEnter by name.
    public static void Call(main agent, string method, params object[] args)
    {
        typeof(main).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(agent, args);
    }

    // The trainer clears the step's reward, then acts.
    public static float Act(main agent, float action)
    {
        agent.StepReward = 0f;
        agent.OnActionReceived(new[] { action });
        return agent.StepReward;
    }

    public static void Main()
    {
        main agent = Build();
        Rigidbody rigidbody = agent.GetComponent<Rigidbody>();
        agent.OnEpisodeBegin();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            VectorSensor sensor = new VectorSensor();
            agent.CollectObservations(sensor);
            // A number is the trainer's action; other lines name the arrow keys held.
            float[] action = new float[1];
            if (!float.TryParse(line, out action[0]))
            {
                Input.held.Clear();
                foreach (string key in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    Input.held.Add(Enum.Parse<KeyCode>(key + "Arrow", true));
                }
                agent.Heuristic(action);
            }
            int episodes = agent.CompletedEpisodes;
            float reward = Act(agent, action[0]);

            // Physics for a decision of 0.1 s: off the plane the body falls.
            Vector3 at = agent.transform.position;
            if (Math.Abs(at.x) > agent.plane_size / 2f || Math.Abs(at.z) > agent.plane_size / 2f)
            {
                rigidbody.velocity += new Vector3(0f, -9.81f * 0.1f, 0f);
                agent.transform.position = at += rigidbody.velocity * 0.1f;
            }
            // The agent is a unit cube; each target it overlaps triggers.
            float reach = (1f + agent.target_size) / 2f;
            foreach (GameObject target in GameObject.FindGameObjectsWithTag("target_good").Concat(GameObject.FindGameObjectsWithTag("target_bad")))
            {
                Vector3 gap = target.transform.position - at;
                if (Math.Abs(gap.x) < reach && Math.Abs(gap.y) < reach && Math.Abs(gap.z) < reach)
                {
                    Call(agent, "OnTriggerEnter", target.GetComponent<Collider>());
                }
            }

            string ended = agent.CompletedEpisodes > episodes ? " | episode ended" : "";
            Console.WriteLine($"obs {string.Join(" ", sensor.Values.Select(v => v.ToString("0.00")))} | action {action[0]} | reward {reward} | at {at.x:0.00} {at.y:0.00} {at.z:0.00}{ended}");
        }
    }
}
