/*
 * An ML-Agents agent moves over a square plane among six good and six bad targets placed at
 * random. Each action costs a small reward and either moves or turns the agent. Touching a target
 * respawns it somewhere else and sets a flag, which the next action turns into a reward of +5, -5
 * or 0. Falling below y = 0 ends the episode with a penalty that grows with the good targets
 * collected, and the 501st action also ends it.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;

public class main : Agent
{
    /// <summary>
    /// These two sizes set the spawn range. x and z are drawn uniformly within ±(plane_size -
    /// target_size)/2, and y is half the target size.
    /// </summary>
    public float plane_size;
    public float target_size;
    
    // My variables
    private int count_reward;
    /// <summary>
    /// Counts the actions taken this episode and is reset in OnEpisodeBegin.
    /// </summary>
    private int steps_past;
    /// <summary>
    /// Holds the slot index read back from a touched target's name.
    /// </summary>
    private int temp_name;
    private bool good_encounter;
    private bool bad_encounter;

    // Prefab
    public GameObject target_good_prefab;
    public GameObject target_bad_prefab;

    /// <summary>
    /// Each array holds six targets, and a target's name is its slot index.
    /// </summary>
    public GameObject[] targets_good;
    public GameObject[] targets_bad;
    private Vector3 temp_loc;

    // Start is called before the first frame update
    void Start()
    {
        // Initialize userdefined variables
        count_reward = 0;
        steps_past = 0;
        targets_good = new GameObject[6];
        targets_bad = new GameObject[6];
        good_encounter = false;
        bad_encounter = false;

        for (int i = 0; i < 6; i++)
        {
            // With plane_size 20 and target_size 1, x and z fall in [-9.5, 9.5].
            temp_loc = new Vector3(Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f, target_size / 2f, Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f);
            //Instantiate the targets
            targets_good[i] = Instantiate(target_good_prefab, temp_loc, Quaternion.identity);
            // OnTriggerEnter parses this name to find which slot to refill.
            targets_good[i].transform.name = i.ToString();

            temp_loc = new Vector3(Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f, target_size / 2f, Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f);
            targets_bad[i] = Instantiate(target_bad_prefab, temp_loc, Quaternion.identity);
            targets_bad[i].transform.name = i.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Called at the start of each episode
    public override void OnEpisodeBegin()
    {
        good_encounter = false;
        bad_encounter = false;

        count_reward = 0;
        
        // Reset position, rotation and velocity before new episode
        transform.localPosition = new Vector3(0f, .5f, 0f);
        transform.eulerAngles = new Vector3(0, 0, 0);

        // Clearing both velocities keeps motion from the last episode from carrying into the new
        // one.
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GetComponent<Rigidbody>().velocity = Vector3.zero;

        // Move targets to new random locations
        for (int i = 0; i < 6; i++)
        {
            temp_loc = new Vector3(Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f, target_size / 2f, Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f);
            // Existing targets are moved rather than recreated.
            targets_good[i].transform.position = temp_loc;

            temp_loc = new Vector3(Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f, target_size / 2f, Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f);
            targets_bad[i].transform.position = temp_loc;
        }

        steps_past = 0;
    }

    // called upon receiving action
    public override void OnActionReceived(float[] vectorAction)
    {
        // This is the per-action cost. On a step with an encounter or a fall, SetReward below
        // replaces it.
        AddReward(-0.015f);
        steps_past++;

        // Any value other than 0 to 3, such as the heuristic's idle 4, leaves the agent unchanged.
        switch (Mathf.FloorToInt(vectorAction[0]))
        {
            case 0:
                // go forward
                transform.position += transform.forward * 0.5f;
                break;
            case 1:
                transform.position -= transform.forward * 0.5f;
                break;
            case 2:
                // Turns 10 degrees to the right about the vertical axis.
                transform.eulerAngles += new Vector3(0, 10, 0);
                break;
            case 3:
                transform.eulerAngles += new Vector3(0, -10, 0);
                break;
        }

        // Encounters are only flagged in OnTriggerEnter and turned into reward on the next action,
        // so collisions between decisions are still scored; several hits of one kind before one
        // action count as one.
        if (good_encounter)
        {
            count_reward++;
            SetReward(5f);
        }

        if (bad_encounter)
        {
            // With a good target met too, 5 - 5 = 0.
            SetReward(good_encounter ? 0f : -5f);
            bad_encounter= false;
        }
        good_encounter = false;

        // A y below zero means the agent has fallen off the plane. With three good targets
        // collected, the reward is -10 - 15 = -25.
        if (transform.localPosition.y < 0)
        {
            SetReward(-10f - count_reward * 5);
            EndEpisode();
        }

        // steps_past reaches 501 on the 501st action, so the episode ends there.
        if (steps_past > 500)
        {
            EndEpisode();
        }
    }

    // Colloect variable about environemnt
    public override void CollectObservations(VectorSensor sensor)
    {
        // The position adds three floats and the rotation quaternion adds four, giving seven
        // observations in all.
        sensor.AddObservation(transform.localPosition);
        sensor.AddObservation(transform.rotation);
    }


    // Heuric control over the agent (testing only)
    public override void Heuristic(float[] actionsOut)
    {
        // feed keyboard inputs explicitly; with no key held, 4 leaves the agent still
        actionsOut[0] = 4;
        // The checks run in order and each overwrites the last, so if several keys are held, the
        // left arrow wins.
        if (Input.GetKey(KeyCode.UpArrow))
        {
            actionsOut[0] = 0;
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            actionsOut[0] = 1;
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            actionsOut[0] = 2;
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            actionsOut[0] = 3;
        }
    }

    // called when agent collides with a target
    private void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.tag == "target_good")
        {
            
            // int.Parse throws if a target's name is not a number.
            temp_name = int.Parse(collision.transform.name);
            // The touched target is destroyed, and a new instance is spawned at a fresh random
            // spot in the same slot and under the same name.
            Destroy(collision.gameObject);
            temp_loc = new Vector3(Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f, target_size / 2f, Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f);
            targets_good[temp_name] = Instantiate(target_good_prefab, temp_loc, Quaternion.identity);
            targets_good[temp_name].transform.name = temp_name.ToString();
            
            good_encounter = true;
        }

        // Bad targets are handled the same way, and only the flag that gets set differs.
        if (collision.transform.tag == "target_bad")
        {
            
            temp_name = int.Parse(collision.transform.name);
            Destroy(collision.gameObject);
            temp_loc = new Vector3(Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f, target_size / 2f, Random.value * (plane_size - target_size) - (plane_size - target_size) / 2f);
            targets_bad[temp_name] = Instantiate(target_bad_prefab, temp_loc, Quaternion.identity);
            targets_bad[temp_name].transform.name = temp_name.ToString();
            
            bad_encounter = true;
        }
    }
}
