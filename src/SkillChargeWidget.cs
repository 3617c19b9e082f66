/*
 * Shows up to three ability-charge pips from the combat component's current charge. The charge is
 * polled every frame once Setup supplies a target, and all pips start empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillChargeWidget : MonoBehaviour
{
    public Image charge1;
    public Image charge2;
    public Image charge3;
    public Color hasChargeColor;
    public Color noChargeColor;

    private CharacterCombat _target;

    private void Awake() => UpdateCharge(0);

    public void Setup(CharacterCombat combat) => _target = combat;

    private void Update()
    {
        if (_target != null)
        {
            UpdateCharge(_target.CurrentAbilityCharge);
        }
    }

    private void UpdateCharge(float charge)
    {
        SetColor(charge1, 1, charge);
        SetColor(charge2, 2, charge);
        SetColor(charge3, 3, charge);
    }

    /// <summary>
    /// For example, a charge of 1.0 lights only the first pip, and a charge of 3 or more lights all
    /// three.
    /// </summary>
    private void SetColor(Image target, float targetValue, float actualValue)
    {
        target.color = actualValue >= targetValue ? hasChargeColor : noChargeColor;
    }
}
