/*
 * Filters a grid of brainstorm tiles by name as the user types. Tiles are registered with a name
 * and id; each edit restarts a one-second wait, after which the lowercased, accent-stripped query
 * is scored against every registered name by edit distance. The results are sorted best first, and
 * the grid hides all its children, then reactivates and reorders only the matched tiles. An empty
 * field shows every registered tile again.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System.Text;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SearchBrainstorm : MonoBehaviour
{
    public TMP_InputField inputField;
    private Coroutine searchCoroutine;
    public GameObject brainstormGrid;

    /// <summary>
    /// Characters that split names and multi-word queries into words; empty pieces are dropped.
    /// </summary>
    char[] seperator = { ' ', ',', '.', ';', '!', '?', ':' };

    List<BrainstormSearchInfo> brainstormSearchInfos = new List<BrainstormSearchInfo>();

    public GameObject GetBrainstormObject(int id)
    {
        return brainstormSearchInfos.Find(x => x.brainstormId == id).brainstormObject;
    }


    public void AddBrainstormToList(GameObject brainstormToAdd, string brainstormName, int brainstormId)
    {
        brainstormSearchInfos.Add(new BrainstormSearchInfo
        {
            brainstormId = brainstormId,
            brainstormName = brainstormName,
            brainstormObject = brainstormToAdd
        });
    }

    public void RemoveBrainstormFromList(int id)
    {
        brainstormSearchInfos.Remove(brainstormSearchInfos.Find(x => x.brainstormId == id));
    }


    public void OnInputChanged()
    {
        // Any pending search is cancelled first, so only the last edit within a second runs a
        // search.
        if (searchCoroutine != null)
            StopCoroutine(searchCoroutine);
        
        // One to three characters leave the grid as it is; four or more start a delayed search; an
        // empty field re-shows every tile at once.
        if(inputField.text.Length>3)
            searchCoroutine = StartCoroutine(SearchCoroutine());
        else if(inputField.text.Length==0)
        {
            foreach (BrainstormSearchInfo brainstorms in brainstormSearchInfos)
            {
                brainstorms.brainstormObject.SetActive(true);
                
            }
        }
    }

    private IEnumerator SearchCoroutine()
    {
        yield return new WaitForSeconds(1f);

        // A query without spaces uses the single-word path; any space switches to matching each
        // query word separately.
        List<SearchResult> results = SearchBrainstormByName(inputField.text, !inputField.text.Contains(' '));
        // Descending similarity, so the best match becomes the first sibling.
        results.Sort((a, b) => b.similarity.CompareTo(a.similarity));

        UpdateBrainstormGrid(results);
    }

    private List<SearchResult> SearchBrainstormByName(string userQuery, bool singleQuery)
    {
        List<SearchResult> results = new List<SearchResult>();

        // Normaliser et mettre en minuscule la requ√™te de l'utilisateur
        userQuery = RemoveAccents(userQuery.ToLower());

        if(singleQuery)
        {
            foreach (BrainstormSearchInfo brainstorms in brainstormSearchInfos)
            {
                string brainstormName = RemoveAccents(brainstorms.brainstormName.ToLower());

                // V√©rifier si le nom du s√©minaire correspond √† la recherche de l'utilisateur
                List<string> words = brainstormName.Split(seperator, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (string word in words)
                {
                    // Name words of three characters or fewer are never matched in this path.
                    if (word.Length <= 3)
                    {
                        continue;
                    }

                    // A query longer than four characters found inside a name word scores 100
                    // outright, for example market inside marketing.
                    if (userQuery.Length > 4 && word.Contains(userQuery))
                    {
                        results.Add(new SearchResult(brainstorms.brainstormName, 100));
                        break;
                    }

                    // Calculer la diff√©rence de longueur entre la requ√™te et le nom du s√©minaire
                    int lengthDifference = Math.Abs(userQuery.Length - word.Length);

                    // Si la diff√©rence de longueur est significative, le r√©sultat est consid√©r√© comme non pertinent
                    if (lengthDifference <= 3)
                    {
                        // Only words within three characters of the query's length are scored; for
                        // example planing against planning has distance 1 over length 8, so 100 -
                        // 12 = 88, which passes.
                        int similarityScore = CalculateOrderSimilarity(userQuery, word);
                        if (similarityScore > 60)
                        {
                            // Ajouter le r√©sultat pertinent √† la liste avec sa mesure de similarit√©
                            results.Add(new SearchResult(brainstorms.brainstormName    , similarityScore));
                            // The break keeps at most one result per brainstorm: the first
                            // qualifying word wins, not the best one.
                            break;
                        }
                    }
                }
            }   
        }

        else
        {
            List<string> words = userQuery.Split(seperator, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (BrainstormSearchInfo brainstorms in brainstormSearchInfos)
            {
                // Comparer chaque mot de la recherche avec le nom du s√©minaire
                string brainstormName = RemoveAccents(brainstorms.brainstormName.ToLower());

                foreach (string userWord in words)
                {
                    // Query words under three characters are skipped, but three-character words
                    // still count here, unlike in the single-word path.
                    if (userWord.Length < 3)
                    {
                        continue;
                    }

                    bool isWordInBrainstormName = false;
                    foreach (var word in brainstormName.Split(seperator, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int similarityScore = CalculateOrderSimilarity(userWord, word);
                        if (similarityScore > 60)
                        {
                            // Ajouter le r√©sultat pertinent √† la liste avec sa mesure de similarit√©
                            results.Add(new SearchResult(brainstorms.brainstormName, similarityScore));
                            isWordInBrainstormName = true;
                            break;
                        }
                    }

                    // Stops at the first query word that matched, so each brainstorm still adds at
                    // most one result.
                    if (isWordInBrainstormName)
                        break;
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Levenshtein distance over a full table: dp[i][j] is the fewest insertions, deletions or
    /// substitutions turning the first i query characters into the first j word characters, with
    /// the borders holding pure insert or delete counts. The distance then becomes a percentage of
    /// the longer length, truncated by integer division, so scores run from 0 to 100.
    /// </summary>
    private int CalculateOrderSimilarity(string userQuery, string actualWord)
    {
        int[][] dp = new int[userQuery.Length + 1][];
        for (int i = 0; i < userQuery.Length + 1; ++i)
        {
            dp[i] = new int[actualWord.Length + 1];
        }

        for (int i = 0; i <= userQuery.Length; i++)
        {
            for (int j = 0; j <= actualWord.Length; j++)
            {
                if (i == 0)
                {
                    dp[i][j] = j;
                }
                else if (j == 0)
                {
                    dp[i][j] = i;
                }
                else
                {
                    int cost = userQuery[i - 1] == actualWord[j - 1] ? 0 : 1;
                    dp[i][j] = Mathf.Min(
                        dp[i - 1][j] + 1,
                        dp[i][j - 1] + 1,
                        dp[i - 1][j - 1] + cost
                    );
                }
            }
        }

        int distance = dp[userQuery.Length][actualWord.Length];
        int maxLength = Mathf.Max(userQuery.Length, actualWord.Length);

        return 100 - (distance * 100 / maxLength);
    }

    private void UpdateBrainstormGrid(List<SearchResult> results)
    {
        // Effacer les anciens r√©sultats
        foreach (Transform child in brainstormGrid.transform)
        {
            child.gameObject.SetActive(false);
        }

        for(int i = 0; i < results.Count; i++)
        {
            // Takes the first still-hidden tile with that name, so two brainstorms sharing a name
            // each get their own tile.
            int index = brainstormSearchInfos.FindIndex(x => x.brainstormName == results[i].name && !x.brainstormObject.activeSelf);
            
            brainstormSearchInfos[index].brainstormObject.SetActive(true);
            // The sibling index follows the sorted result position, so the grid order matches the
            // ranking.
            brainstormSearchInfos[index].brainstormObject.transform.SetSiblingIndex(i);
        }
    }


    private string RemoveAccents(string input)
    {
        // Form D splits an accented letter into a base letter plus combining marks; dropping the
        // marks and recomposing turns é into e.
        string normalized = input.Normalize(NormalizationForm.FormD);
        StringBuilder sb = new StringBuilder();

        foreach (char c in normalized)
        {
            if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
            {
                sb.Append(c);
            }
        }

        return sb.ToString().Normalize(NormalizationForm.FormC);
    }
}
