/// <summary>
/// Three backend services, Results, Billing and Affiliates, numbered 0 to 2.
/// </summary>
public enum BackendService
{
	Results,
	Billing,
	Affiliates
}
