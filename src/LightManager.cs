using System.Collections.Generic;
using _Project.Scripts.Utils;

/// <summary>
/// The registry of lights the insect can go for. It lives on the Managers prefab, so it exists
/// before any scene light is enabled.
/// </summary>
public class LightManager : Singleton<LightManager> {
    public List<LightTarget> lights = new List<LightTarget>();

    public void Register(LightTarget light) {
        if (!lights.Contains(light))
            lights.Add(light);
    }

    public void Unregister(LightTarget light) {
        lights.Remove(light);
    }
}
