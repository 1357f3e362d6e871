/*
 * Moves a NavMeshAgent toward the target each frame while the target is near the NavMesh, and
 * otherwise sends it back to its starting point.
 */
using UnityEngine;
using UnityEngine.AI;

public class ObstacleWalking : MonoBehaviour
{

  [SerializeField] Transform target;
  [SerializeField] Transform initialPosition;
  NavMeshAgent agent;
  // Start is called before the first frame update
  void Start()
  {
    agent = GetComponent<NavMeshAgent>();
    // Keeps the agent from rotating the transform or aligning it to the mesh's up axis, which
    // would tilt a 2D sprite.
    agent.updateRotation = false;
    agent.updateUpAxis = false;
  }

  // Update is called once per frame
  void Update()
  {
    if (!IsPlayerInArea())
    {
      ReturnToInitialPosition();
      return;
    }
    agent.SetDestination(target.position);
  }

  private bool IsPlayerInArea()
  {
    NavMeshHit hit;
    // True only when a NavMesh point lies within 1 unit of the target.
    return NavMesh.SamplePosition(target.transform.position, out hit, 1f, NavMesh.AllAreas);
  }

  private void ReturnToInitialPosition()
  {
    agent.SetDestination(initialPosition.position);
  }
}
