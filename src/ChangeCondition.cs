/// <summary>
/// Two directions of change, becoming superior or inferior, with BecomeSuperior as zero.
/// </summary>
public enum ChangeCondition {
    BecomeSuperior,
    BecomeInferior
}
