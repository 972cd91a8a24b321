// The root objects of each program's scene, as the scene held them, with the panels' widgets as
// child objects. Scenes, prefabs and levels are not written: only the objects that the programs'
// code finds at start.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	// The admin tool (the scene "Administration").
	public static void Administration() {
		Root<Events>("Events");
		Root<LocalTasksManager>("LocalTasksManager");
		Root<ServerTasksManager>("ServerTasksManager");
		Panel<AdminMainUIManager>("AdminMainUI");

		GameObject go = new GameObject("AdministrationManager");
		go.SetActive(false);
		var admin = go.AddComponent<AdministrationManager>();
		admin.adminSalesUI = Panel<AdminSalesUI>("AdminSalesUI");
		admin.adminUserManagerUI = Panel<AdminUserManagementUI>("AdminUserManagementUI");
		admin.referenceUI = Panel<ReferenceUI>("ReferenceUI");
		admin.adminSupressUserUI = Panel<AdminSupressUserUI>("AdminSupressUserUI");
		admin.cheaterUI = Panel<CheaterUI>("CheaterUI");
		new GameObject("BDDWrapper").transform.SetParent(go.transform);
		go.transform.Find("BDDWrapper").gameObject.AddComponent<BDDPompageManager>();
		go.SetActive(true);
	}

	// The game client's first scene: none of its root objects is in the build yet.
	public static void Game() {
	}

	static T Root<T>(string name) where T : Component {
		return new GameObject(name).AddComponent<T>();
	}

	// A panel of the scene: its widget fields (Text, InputField, GameObject) hold child objects
	// named after the fields.
	public static T Panel<T>(string name) where T : Component {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T panel = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Text) || f.FieldType == typeof(InputField)) {
				GameObject child = new GameObject(f.Name);
				child.transform.SetParent(go.transform);
				f.SetValue(panel, f.FieldType == typeof(GameObject) ? (object)child : child.AddComponent(f.FieldType));
			}
		}
		go.SetActive(true);
		return panel;
	}
}
