/// <summary>
/// Metagame progress steps whose prefixes P0 to P5 match their values 0 to 5.
/// </summary>
public enum MetagameProgress
{
	P0_None,
	P1_EmperorArrived,
	P2_FirstHumanEscaped,
	P3_ReachedAlphaCentauri,
	P4_HarvestStarted,
	P5_DestroyedAlphaCentauri
}
