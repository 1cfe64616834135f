// Stands in for the cutscene plug-in's CutsceneAction: the base of the components a cutscene's events call.
using UnityEngine;

public class CutsceneAction : MonoBehaviour
{
}
