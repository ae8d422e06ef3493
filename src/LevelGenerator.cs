using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Part 0 is the hint level; after the last part the level goes on from part 1.
    /// </summary>
    public GameObject[] Parts;
    public int PartIndex = 1;
    public float PartSeconds = 10;

    GameObject _part;
    float _partTime;

    private void Update()
    {
        _partTime -= Time.deltaTime;
        if (_partTime <= 0)
        {
            _partTime = PartSeconds;
            if (_part)
            {
                _part.SetActive(false);
            }
            _part = Instantiate(Parts[PartIndex], transform);
            PartIndex = PartIndex + 1 < Parts.Length ? PartIndex + 1 : 1;
        }
    }
}
