using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DoorTests
{
    [Fact]
    public void PlayerInTheTriggerSlidesBothHalvesOpenAndTheyCloseOnceItLeaves()
    {
        Host.NewScene();
        GameObject door = new GameObject("Door");
        door.transform.position = new Vector3(0, 0, 10);
        BoxCollider trigger = door.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(4, 3, 4);
        door.AddComponent<AudioSource>();
        DoorController controller = door.AddComponent<DoorController>();
        controller.doorLeft = Half("DoorLeft", door, -1f, 90f);
        controller.doorRight = Half("DoorRight", door, 1f, -90f);
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<CharacterController>();
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.transform.position = new Vector3(0, 0, 0);
        Host.Ready();

        Frames(10);
        Assert.Equal(-1f, controller.doorLeft.position.x, 3);
        player.transform.position = new Vector3(0, 0, 10);
        Frames(120);
        Assert.Equal(-1.8f, controller.doorLeft.position.x, 3);
        Assert.Equal(1.8f, controller.doorRight.position.x, 3);
        player.transform.position = new Vector3(0, 0, 20);
        Frames(120);
        Assert.Equal(-1f, controller.doorLeft.position.x, 3);
        Assert.Equal(1f, controller.doorRight.position.x, 3);
    }

    private static Transform Half(string name, GameObject door, float x, float yaw)
    {
        GameObject half = new GameObject(name);
        half.transform.parent = door.transform;
        half.transform.localPosition = new Vector3(x, 0, 0);
        half.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        return half.transform;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Host.Step(1f / 60f);
    }
}
