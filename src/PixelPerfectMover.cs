/*
 * Snaps positions to a grid of inversePPU world units. It can also step a position toward a target
 * before snapping.
 */
using System;
using UnityEngine;

public class PixelPerfectMover
{
    public static float inversePPU = 1;

    public static Vector3 WholePixelPositionMovement(
        Vector3 currentPosition,
        Vector3 intendedPosition,
        float smoothingSpeed)
    {
        var difference = Math.Abs(currentPosition.x - intendedPosition.x);
        // The fraction is this frame's travel divided by the x gap alone, and y moves by the same
        // fraction. For example, speed 8, deltaTime 0.02 and gap 4 gives 0.04.
        var searchSpace = (Time.deltaTime * smoothingSpeed) / difference;

        var tempPos = Vector3.Lerp(currentPosition, intendedPosition, searchSpace);

        var xPos = CalculateWholePixelPerfectPosition(tempPos.x);
        var yPos = CalculateWholePixelPerfectPosition(tempPos.y);

        return new Vector3(xPos, yPos, currentPosition.z);
    }

    public static Vector3 CalculateWholePixelPerfectVector(Vector3 intendedPosition)
    {
        var returnVector = Vector3.zero;
        returnVector.x = CalculateWholePixelPerfectPosition(intendedPosition.x);
        returnVector.y = CalculateWholePixelPerfectPosition(intendedPosition.y);
        returnVector.z = intendedPosition.z;
        return returnVector;
    }

    public static float CalculateWholePixelPerfectPosition(float valueWithoutPixelPerfection)
    {
        var modifiedForPixelSize = valueWithoutPixelPerfection / inversePPU;
        var valueWholePix = (int)Math.Floor(modifiedForPixelSize);

        // Halves round up. With inversePPU 0.0625, 1.23 gives 19.68; floor gives 19 and the
        // fraction 0.68 makes it 20, so the result is 1.25.
        if ((modifiedForPixelSize - valueWholePix) * 10 >= 5)
        {
            valueWholePix++;
        }

        return valueWholePix * inversePPU;
    }
}
