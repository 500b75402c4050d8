// Written for area 9 (composition): CompositionSkillEvolutionCancelPopup, the Composition scene's popup for a cancelled skill evolution (the scene only holds it; nothing in src calls it).
using UnityEngine;

public class CompositionSkillEvolutionCancelPopup : MonoBehaviour
{
}
