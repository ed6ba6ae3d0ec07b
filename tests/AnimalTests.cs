using System;
using System.Collections.Generic;
using MEvent;
using UnityEngine;
using Xunit;

// Animals: a SceneAnimal grows on its animal-table row, has produce ready, and gives it to the player who walks into it.
public class AnimalTests : IDisposable
{
    private const int Egg = 10004;

    private readonly List<(eEventType type, int id)> _fired = new List<(eEventType, int)>();
    private readonly List<EventObject> _bound = new List<EventObject>();

    public AnimalTests()
    {
        EngineHost.Reset();
        // Grows into Child after 1 s, Youth 2 s later, Adult 3 s later; produce every 4 s from then.
        Singleton<AutoConfig>.Instance.o_config_animal_map = new Dictionary<int, AutoConfig.o_config_animal>
        {
            [1] = new AutoConfig.o_config_animal
            {
                id = 1, name = "Chicken", childTime = 1, youthTime = 2, adultTime = 3, breedTime = 4, dropItem = Egg, dropNum = 2,
            },
        };
        foreach (var type in new[] { eEventType.ChickenBreed, eEventType.CollectEggs })
        {
            _bound.Add(Singleton<EventSystem>.Instance.Bind(type, a => _fired.Add((type, (int)a[0]))));
        }
    }

    public void Dispose()
    {
        _bound.ForEach(Singleton<EventSystem>.Instance.UnBind);
        EngineHost.Reset();
    }

    /// <summary>Moves the player onto the animal for a few fixed steps, then away again.</summary>
    private static void WalkInto(GameObject player, GameObject animal)
    {
        player.transform.position = animal.transform.position;
        EngineHost.RunSeconds(0.1f);
        player.transform.position = new Vector3(100, 0, 0);
        EngineHost.RunSeconds(0.1f);
    }

    [Fact]
    public void Chicken_HasProduceOnItsTableTimes_AndTheWalkerCollectsItOnlyThen()
    {
        // Named as HenneryBlock's Instantiate names it; its row is the one named "Chicken".
        var chicken = EngineHost.CreateRoot("Chicken(Clone) SceneAnimal BoxCollider BoxCollider.isTrigger=true");
        var player = EngineHost.CreateRoot("Player CharacterController tag=Player");
        player.transform.position = new Vector3(100, 0, 0);
        var animal = chicken.GetComponent<SceneAnimal>();
        int eggs = Singleton<MoneyMgr>.Instance.GetItemNum(Egg);

        // 1 + 2 + 3 s to grow up, then 4 s to the first produce: nothing before 10 s, walking in gives nothing.
        EngineHost.RunSeconds(9.6f);
        WalkInto(player, chicken);
        Assert.Empty(_fired);
        Assert.Equal(eggs, Singleton<MoneyMgr>.Instance.GetItemNum(Egg));

        EngineHost.RunSeconds(0.3f);
        var breed = Assert.Single(_fired);
        Assert.Equal(eEventType.ChickenBreed, breed.type);
        Assert.True(Singleton<AnimalManager>.Instance.GetAnimal(breed.id, out var found));
        Assert.Same(animal, found);

        WalkInto(player, chicken);
        Assert.Equal((eEventType.CollectEggs, breed.id), _fired[1]);
        Assert.Equal(eggs + 2, Singleton<MoneyMgr>.Instance.GetItemNum(Egg));

        // Collected: the next produce comes breedTime later, not before.
        _fired.Clear();
        EngineHost.RunSeconds(3.5f);
        WalkInto(player, chicken);
        Assert.Empty(_fired);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(new[] { (eEventType.ChickenBreed, breed.id) }, _fired);
    }
}
