/*
 * Picks one of this row's static audience sections uniformly at random.
 */
using UnityEngine;

public class AudienceRow : MonoBehaviour
{
    public AudienceSectionStatic[] Sections;

    public AudienceSectionStatic GetRandomSection()
    {
        return Sections[Random.Range(0, Sections.Length)];
    }
}
