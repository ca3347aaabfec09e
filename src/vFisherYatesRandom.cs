using UnityEngine;

/// <summary>
/// Returns each index 0..len-1 once per cycle in shuffled order, and avoids repeating a value
/// across a cycle boundary.
/// </summary>
public class  vFisherYatesRandom {
    //"Modern" implementation of the Fisher-Yates shuffle algorithm, as described in 
    //"The Art of Computer Programming" by Donald E. Knuth (vol. 2, pg. 145).
    //In practice the result is identical to making a copy of the collection, 
    //then repeatedly picking & removing a random element. This however has 
    //beter performance, and works on all collection types with ordered indices (like arrays or lists).
    int[] randomIndices;
    int randomIndex = 0;
    int prevValue = -1;
    public int Next(int len) {
        // A len of 0 or 1 always returns 0.
        if (len <= 1) return 0;
        
        // A new length rebuilds the identity order and restarts the cycle.
        if (randomIndices == null || randomIndices.Length != len) {
            randomIndices = new int[len];
            for (int x = 0; x < randomIndices.Length; x++) {
                randomIndices[x] = x;
            }
            randomIndex = 0;
        }
        // Reshuffles at the start of each cycle, up to 10 times, until the first entry differs
        // from the last value returned. After 10 tries a repeat can still happen.
        if (randomIndex == 0) {
            int loopCount = 0;
            do {
                for (int i = 0; i < len - 1; ++i) {
                    // The int overload excludes the max, so r lies in i..len-1.
                    int r = UnityEngine.Random.Range(i, len);
                    if (r != i) {
                        int tmp = randomIndices[i];
                        randomIndices[i] = randomIndices[r];
                        randomIndices[r] = tmp;
                    }
                }
                if (prevValue != randomIndices[0]) break;
            } while (++loopCount < 10);
        }
        int result = randomIndices[randomIndex];
        if (++randomIndex >= randomIndices.Length) {
            randomIndex = 0;
        }
        prevValue = result;
        return result;
    }
}
