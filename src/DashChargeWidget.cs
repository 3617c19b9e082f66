/*
 * Lights up to three dash pips from the movement component's current dash charge. The charge is
 * polled every frame once Setup has supplied a target; until then every pip shows the empty color.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashChargeWidget : MonoBehaviour
{
    public Image charge1;
    public Image charge2;
    public Image charge3;
    public Color hasChargeColor;
    public Color noChargeColor;

    private CharacterMovement _target;

    private void Awake() => UpdateCharge(0);

    public void Setup(CharacterMovement movement) => _target = movement;

    private void Update()
    {
        if (_target != null)
        {
            UpdateCharge(_target.CurrentDashCharge);
        }
    }

    private void UpdateCharge(float charge)
    {
        SetColor(charge1, 1, charge);
        SetColor(charge2, 2, charge);
        SetColor(charge3, 3, charge);
    }

    /// <summary>
    /// A pip is lit once the charge reaches its index. For example, a charge of 2.5 lights pips 1
    /// and 2 and leaves pip 3 empty.
    /// </summary>
    private void SetColor(Image target, float targetValue, float actualValue)
    {
        target.color = actualValue >= targetValue ? hasChargeColor : noChargeColor;
    }
}
