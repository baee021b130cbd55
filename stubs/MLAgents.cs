// Stand-in for Unity ML-Agents (Agent, ActionBuffers, VectorSensor): no trainer or model can be
// had here, so every decision comes from the agent's Heuristic, as in heuristic-only mode. The
// loop asks each active agent for a decision every physics step, before FixedUpdate; the first
// one begins the first episode. Rewards, EndEpisode and the episode count are real.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.MLAgents
{
    public abstract class Agent : MonoBehaviour
    {
        /// <summary>Discrete branches of every decision: the most that the project's agents read.</summary>
        const int DiscreteBranches = 3;

        bool episodeBegun;
        float cumulativeReward;

        public int CompletedEpisodes { get; private set; }

        public virtual void OnEpisodeBegin() { }
        public virtual void CollectObservations(Sensors.VectorSensor sensor) { }
        public virtual void OnActionReceived(Actuators.ActionBuffers actions) { }
        public virtual void Heuristic(in Actuators.ActionBuffers actionsOut) { }

        public void AddReward(float increment) => cumulativeReward += increment;
        public float GetCumulativeReward() => cumulativeReward;

        /// <summary>Ends the episode with its reward written out, and begins the next one at once.</summary>
        public void EndEpisode()
        {
            CompletedEpisodes++;
            UnityEngine.Debug.Log($"{name}: episode {CompletedEpisodes} ended, cumulative reward {cumulativeReward}");
            cumulativeReward = 0;
            OnEpisodeBegin();
        }

        internal void Decide()
        {
            if (!episodeBegun)
            {
                episodeBegun = true;
                OnEpisodeBegin();
            }
            CollectObservations(new Sensors.VectorSensor());
            var actions = new Actuators.ActionBuffers(new int[DiscreteBranches]);
            Heuristic(in actions);
            OnActionReceived(actions);
        }
    }
}

namespace Unity.MLAgents.Actuators
{
    public readonly struct ActionSegment<T>
    {
        readonly T[] values;
        public ActionSegment(T[] values) { this.values = values; }
        public int Length => values.Length;
        public T this[int index]
        {
            get => values[index];
            set => values[index] = value;
        }
    }

    public readonly struct ActionBuffers
    {
        public ActionBuffers(int[] discreteActions) { DiscreteActions = new ActionSegment<int>(discreteActions); }
        public ActionSegment<int> DiscreteActions { get; }
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        readonly List<float> observations = new List<float>();
        public void AddObservation(float observation) => observations.Add(observation);
    }
}
