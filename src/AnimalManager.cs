using System.Collections.Generic;

/// <summary>
/// Knows every live SceneAnimal by its id. Animals register themselves when they wake (HenneryBlock and
/// CattleFarmBlock only instantiate them); ids are never reused, so removed animals leave gaps.
/// </summary>
public class AnimalManager : Singleton<AnimalManager>
{
    private readonly Dictionary<int, SceneAnimal> _animalMap = new Dictionary<int, SceneAnimal>();
    private int _id = 0;

    /// <summary>
    /// Adds the animal under a new id and returns that id.
    /// </summary>
    public int RegisterAnimal(SceneAnimal animal)
    {
        _animalMap.Add(_id, animal);
        return _id++;
    }

    public void UnRegisterAnimal(int id)
    {
        _animalMap.Remove(id);
    }

    public bool GetAnimal(int id, out SceneAnimal animal)
    {
        return _animalMap.TryGetValue(id, out animal);
    }
}
