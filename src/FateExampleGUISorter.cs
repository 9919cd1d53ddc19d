/*
 * Compares two FateAnimators by world x, so sorting puts them left to right.
 */
using System;
using System.Collections;

public class FateExampleGUISorter : IComparer  {
    int IComparer.Compare(Object x, Object y)  {
		FateAnimator a = (FateAnimator)x;
		FateAnimator b = (FateAnimator)y;
        return a.transform.position.x.CompareTo(b.transform.position.x);
    }
}
