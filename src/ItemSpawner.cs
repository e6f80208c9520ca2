/*
 * Spawns a random prefab from Items around this planet whenever a countdown runs out, then
 * restarts the countdown with a new random delay between MinTime and MaxTime. Weights, one per
 * entry in Items, sets how often each prefab is chosen.
 */
using UnityEngine;
using System.Linq;

public class ItemSpawner : MonoBehaviour
{
    public GameObject[] Items;
    public int[] Weights;
    public float MinTime = 30;
    public float MaxTime = 60;

    private Planet planet;
    private float timer;

    // Init
    private void Start()
    {
        planet = GetComponent<Planet>();
        SetRandomTimer();
    }

    // Update
    private void Update()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            SpawnRandomItem();
            SetRandomTimer();
        }
    }

    private void SetRandomTimer()
    {
        var r = Random.value;
        var dif = MaxTime - MinTime;
        timer = MinTime + dif * r;
    }

    private void SpawnRandomItem()
    {
        var prefab = GetRandomItem();
        // The item starts in a random direction at OuterForceRadius from the centre, with a random
        // rotation, then is reset and given random parameters.
        var vec = (Vector3Polar)Random.onUnitSphere;
        vec.r = planet.OuterForceRadius;

        var obj = (GameObject)Instantiate(prefab);
        var grav = obj.GetComponent<GravitationalObject>();
        var item = obj.GetComponentInChildren<AbstractItem>();
        item.transform.localRotation = Random.rotation;
        grav.position = vec;
        grav.transform.position = transform.position + (Vector3)vec;
        item.Reset();
        item.RandomizeParameters();
    }

    private GameObject GetRandomItem()
    {
        // Weighted pick: rand runs from 0 to sum minus 1 and weights are subtracted until it goes
        // negative; e.g. weights 3 and 1 give sum 4, rand 0 to 2 picks index 0 and rand 3 picks
        // index 1. The loop stops at the last index regardless.
        var sum = Weights.Aggregate(0, (curr, acc) => curr + acc);
        var rand = Random.Range(0, sum);
        var i = -1;

        do
        {
            i++;
            rand -= Weights[i];
        }
        while (rand >= 0 && i < Weights.Length - 1);

        return Items[i];
    }
}
