/// <summary>
/// The level frame of a boat or king in the uGUI menus and HUD: DecorationController's tiers.
/// </summary>
public class DecorationController46 : DecorationController
{
}
