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
    Color teamColor;

    void Awake()
    {
        teamColor = TeamName.color;
    }

    public void SetTeamData(PlayerClassificationData team)
    {
        // Null leaves the row showing whatever it held before.
        if (team == null) return;
        // The user's team is red; other teams keep the row's own colour.
        TeamName.color = team.IsUser ? Color.red : teamColor;
        TeamName.text = team.Name;
        Points.text = team.Points.ToString();
    }
}
