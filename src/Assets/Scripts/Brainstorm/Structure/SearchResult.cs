/*
 * Pairs a brainstorm name with its 0 to 100 similarity score.
 */
using UnityEngine;

public class SearchResult
{
    public string name;
    public int similarity;

    public SearchResult(string name, int similarity)
    {
        this.name = name;
        this.similarity = similarity;
    }
}
