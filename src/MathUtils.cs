/*
 * Returns +1 or -1 with near-equal odds; a draw of exactly 0 gives -1.
 */
using UnityEngine;

public static class MathUtils {

    public static int GetRandomSign() {
        return Random.Range(-1f, 1f) > 0 ? 1 : -1;
    }
}
