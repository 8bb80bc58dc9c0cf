/// <summary>
/// Implementers supply a CSV name and an array of argument strings.
/// </summary>
public interface ICSVConvertable {
	string csv_name {get;}
	string[] csv_args {get;}
}
