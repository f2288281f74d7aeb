/// <summary>
/// The weekend sale offer: the starter pack's popup under its own name.
/// </summary>
public class WeekendSalePopupHandler : StarterPackPopupHandler {
}
