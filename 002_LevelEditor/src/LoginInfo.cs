/// <summary>
/// Holds only whether a login succeeded, as the is_logged_in flag.
/// </summary>
public class LoginInfo {
	public bool is_logged_in;

	public LoginInfo () {

	}
}
