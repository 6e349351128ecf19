// Stand-in for ML-Agents, which runs only in the Unity editor: the members main.cs and the host call.
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents.Sensors;

namespace Unity.MLAgents
{
    public abstract class Agent : MonoBehaviour
    {
        // Read and cleared by the host, as the trainer does.
        public float StepReward { get; set; }
        public int CompletedEpisodes { get; private set; }

        public abstract void OnEpisodeBegin();
        public abstract void CollectObservations(VectorSensor sensor);
        public abstract void OnActionReceived(float[] vectorAction);
        public abstract void Heuristic(float[] actionsOut);

        public void AddReward(float increment) => StepReward += increment;
        public void SetReward(float reward) => StepReward = reward;

        // The next episode begins at once.
        public void EndEpisode()
        {
            CompletedEpisodes++;
            OnEpisodeBegin();
        }
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        // In the order added, for the host.
        public List<float> Values { get; } = new List<float>();

        public void AddObservation(Vector3 v) => Values.AddRange(new[] { v.x, v.y, v.z });
        public void AddObservation(Quaternion q) => Values.AddRange(new[] { q.x, q.y, q.z, q.w });
    }
}

// main.cs only imports it.
namespace Unity.MLAgents.Actuators { }
