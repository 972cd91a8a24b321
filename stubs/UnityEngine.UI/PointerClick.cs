// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (the Unity engine is not here): nothing
// raises pointer events; a host or test calls OnPointerClick.
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
