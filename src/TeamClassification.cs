using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// One row in the standings list.
/// </summary>
public class TeamClassification : MonoBehaviour
{
    public Text TeamName;
    public Text Points;
    public Transform NextNode;

    public void SetTeamData(PlayerClassificationData team)
    {
        // Null leaves the row showing whatever it held before.
        if (team == null) return;
        // Only ever sets red; a reused row that showed the user keeps the red colour for other
        // teams.
        if (team.IsUser)
        {
            TeamName.color = Color.red;
        }
        TeamName.text = team.Name;
        Points.text = team.Points.ToString();
    }
}
