/*
 * Treats SUCCESS, which is zero, and every positive code as success.
 */
using UnityEngine;

public class StatusCode {
    public const int SUCCESS = 0;

    public static bool isSuccess(int x) {
        return x >= SUCCESS;
    }
}
