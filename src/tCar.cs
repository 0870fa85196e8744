/*
 * Moves a car over the road graph one game step at a time. While in MODE_ROTATE it turns its frame
 * toward the current edge. Once aligned it advances along that edge, and after passing the edge's
 * end it switches to the preselected next edge. That next edge comes from the cruise-control route
 * or from the edge's GetNextPrefferablyStraight, and ChangeEdgeToLeft or ChangeEdgeToRight can
 * re-pick it. SetVelocityMax sets both the speed cap and the starting speed; until it runs,
 * VelocityMax is 0 and Accelerate clamps the speed to 0. Each edge switch made by bMakeStep writes
 * the junction's choices through the form's writer.
 */
using Dijkstra;
using System;
using System.Collections.Generic;



public class tCar
{
    FormMain pFormMain = null;
    /// <summary>
    /// pEdgeNext is the edge taken once AlongCurrent passes pEdgeCurrent.Len; null means the end
    /// node has no out-edges, and bMakeStep returns false there.
    /// </summary>
    tEdge pEdgeCurrent = null, pEdgeNext = null;
    /// <summary>
    /// Position in the current edge's local frame: distance from its start, and a lateral offset of
    /// 1.5 on two-way edges or 0 on one-way ones.
    /// </summary>
    double AlongCurrent = 0.0, AcrossCurrent = 0.0;
    tTripleAnglePoint pCarPositionCurrent = new tTripleAnglePoint();
    /// <summary>
    /// MODE_ROTATE turns the car toward the current edge; MODE_MOVE advances it along the edge.
    /// </summary>
    int StepMode = CONST.MODE_ROTATE;
    double Velocity = 0.0;
    double Massa = 1000.0;
    /// <summary>
    /// Time per step; both turning and advancing scale with Velocity * GameTick.
    /// </summary>
    double GameTick = 0.04;
    double InFactor = 0.1;
    public double Feng = 3000.0;
    public double BreakAcceleration = 10.0, PositiveAcceleration = 10.0;
    double VelocityMax;
    /// <summary>
    /// Route filled by FindPath; a non-empty list is all that marks cruise control as on.
    /// GetNextEdgeByCruiseControl walks it from the last index toward index 0.
    /// </summary>
    List<tEdge> pPathCruiseControl = new List<tEdge>();

    public tCar(FormMain _pFormMain)
    {
        pFormMain = _pFormMain;
    }

    public tEdge GetEdgeCurrent()
    { return pEdgeCurrent; }
    public tEdge GetEdgeNext()
    { return pEdgeNext; }
    public double GetAlongCurrent()
    { return AlongCurrent; }
    /// <summary>
    /// Returns the car frame's origin, N as X and E as Y; bMakeStep does not move that origin in
    /// MODE_MOVE, only SetPosition or SetScreenOriginByCurrentPositionAndOrientation do.
    /// </summary>
    public void GetXY(out double Xcar, out double Ycar)
    {
        tPoint P = pCarPositionCurrent.GetOriginPoint();
        Xcar = P.N;
        Ycar = P.E;
    }
    public bool bMakeStep()
    {
        double Angle;
        if (StepMode == CONST.MODE_ROTATE)
        {
            // Alignment counts once the remaining angle is within a quarter of V * GameTick, while
            // each turn step is half of it; e.g. V = 20 and GameTick = 0.04 give a 0.2 rad
            // tolerance and 0.4 rad turns.
            if (Math.Abs(Angle = GetAngleToEdgeCurrent()) <= 0.25 * Velocity * GameTick)
            {
                // Snapping makes the heading exactly the edge direction before moving starts.
                SetCarPositionCurrentExactlyAlongEdgeCurrent();
                StepMode = CONST.MODE_MOVE;
                return true;
            }
            else
            { pCarPositionCurrent.RotateAround_oz(Angle > 0 ? 0.5 * Velocity * GameTick : -0.5 * Velocity * GameTick); }
        }
        else
        {
            // Each step advances 2 * V * GameTick, e.g. 1.6 at V = 20; any overshoot past Len is
            // dropped, because SetNewEdgeCurrent resets AlongCurrent to 0.
            AlongCurrent += 2.0 * Velocity * GameTick;
            if (AlongCurrent > pEdgeCurrent.Len)
            {
                // With no next edge the car stays put, and false tells the caller it could not
                // continue.
                if (pEdgeNext == null)
                    return false;
                // The new pEdgeNext is chosen inside, from the cruise-control route or from
                // GetNextPrefferablyStraight.
                SetNewEdgeCurrent(pEdgeNext,false);
                // The new edge's start node is the junction just passed. One CSV line per out-edge
                // records game time, node ID, edge name, and 1 for the edge taken or 0 otherwise.
                tNode pNode = pEdgeCurrent.pNodeBeg;
                int IsChosen;
                for (int i = 0; i < pNode.pOutEdges.Count; i++)
                {
                    if (pNode.pOutEdges[i] == pEdgeCurrent)
                        IsChosen = 1;
                    else
                        IsChosen = 0;
                    pFormMain.pStreamWriterOutJunction.WriteLine(pFormMain.prTimeGame.ToString() + "," + pNode.NodeID + "," +
                        pNode.pOutEdges[i].GetSimbolicName() + "," + IsChosen.ToString());
                }
            }
        }
        return true;
    }
    public void SetScreenOriginByCurrentPositionAndOrientation(tTripleAnglePoint pScreenOrigin)
    {
        double _x, _y;
        // Recomputes the car origin from the edge-local position, then copies the whole frame into
        // the screen origin.
        pEdgeCurrent.FromEdgeLocalToGeodetic(AlongCurrent, AcrossCurrent, out _x, out _y);
        pCarPositionCurrent.SetOrigin(_x, _y, 0.0);
        pCarPositionCurrent.CloneTo(pScreenOrigin);
    }
    public void SetPosition(double Xgeo, double Ygeo)
    {
        pCarPositionCurrent.SetOrigin(Xgeo, Ygeo, 0.0);
    }
    public void SetNewEdgeCurrent(tEdge _pEdgeCurrent, bool bMakeNewLots = true)
    {
        tEdge pEdgePrev = pEdgeCurrent;

        pEdgeCurrent = _pEdgeCurrent;
        // The origin starts at the edge midpoint even though AlongCurrent is reset to 0;
        // SetScreenOriginByCurrentPositionAndOrientation later recomputes it from AlongCurrent.
        SetPosition(0.5 * (pEdgeCurrent.pNodeBeg.Xgeo + pEdgeCurrent.pNodeEnd.Xgeo),
                        0.5 * (pEdgeCurrent.pNodeBeg.Ygeo + pEdgeCurrent.pNodeEnd.Ygeo));
        if (pEdgeCurrent.bIsItTwoWayEdge())
        { AcrossCurrent = 1.5; }
        else
        { AcrossCurrent = 0.0; }

        if (pEdgeCurrent.pNodeEnd.pOutEdges.Count > 0)
        {
            if (bCruiseControlOn)
            {
                // When the route gives no continuation (on its index-0 edge or off it), cruise
                // control is cleared and GetNextPrefferablyStraight is used instead.
                if ((pEdgeNext = GetNextEdgeByCruiseControl()) == null)
                {
                    DesactivateCruiseControl();
                    pEdgeNext = pEdgeCurrent.GetNextPrefferablyStraight();
                }
            }
            else
                pEdgeNext = pEdgeCurrent.GetNextPrefferablyStraight();
        }
        else
        { pEdgeNext = null; }

        // The reset makes the next bMakeStep calls first turn toward the new edge.
        AlongCurrent = 0.0;
        StepMode = CONST.MODE_ROTATE;
        // On a U-turn onto the reverse edge the car faces nearly opposite. A -0.02 turn moves it
        // off exact opposition, where the cross product in GetAngleToEdgeCurrent would be zero and
        // give no sign.
        if (pEdgePrev != null && pEdgePrev.pNodeBeg == pEdgeCurrent.pNodeEnd && pEdgePrev.pNodeEnd == pEdgeCurrent.pNodeBeg)
            pCarPositionCurrent.RotateAround_oz(-0.02);
    }
    double GetAngleToEdgeCurrent()
    {
        // The car frame's y axis serves as its heading, compared with the edge direction (vX, vY).
        double CarVxCos = pCarPositionCurrent.Get_xX();
        double CarVxSin = pCarPositionCurrent.Get_xY();
        double CarVyCos = pCarPositionCurrent.Get_yX();
        double CarVySin = pCarPositionCurrent.Get_yY();
        double Angle, CosTheta = CarVyCos * pEdgeCurrent.vX + CarVySin * pEdgeCurrent.vY;
        // Clamping keeps Acos from getting values just outside [-1, 1] through rounding, which
        // would give NaN.
        if (CosTheta < -1.0)
            CosTheta = -1.0;
        if (CosTheta > 1.0)
            CosTheta = 1.0;
        Angle = Math.Acos(CosTheta);
        // The sign of the 2D cross product picks the side; a positive value gives a negative
        // angle, so the result lies in [-pi, pi] and bMakeStep turns by its sign.
        if (CarVyCos * pEdgeCurrent.vY - CarVySin * pEdgeCurrent.vX > 0.0)
            Angle = -Angle;
        return Angle;
    }
    public void ChangeEdgeToLeft()
    {
        int i;
        tEdge pResultLeft = null, pResultRight = null;
        tEdge pEdge;
        double minLeftAngle = CONST.EMPTY, minRightAngle = CONST.EMPTY, Angle;

        // Nothing to change without a next edge or with fewer than two exits.
        if (pEdgeNext == null) return;
        if (pEdgeCurrent.pNodeEnd.pOutEdges.Count == 0 || pEdgeCurrent.pNodeEnd.pOutEdges.Count == 1) return;
        // A manual choice clears the route, so SetNewEdgeCurrent stops following it.
        DesactivateCruiseControl();
        i = pEdgeCurrent.pNodeEnd.pOutEdges.IndexOf(pEdgeNext);
        // With exactly two exits the choice just toggles; if pEdgeNext is not in the list (IndexOf
        // gives -1), exit 0 is chosen.
        if (pEdgeCurrent.pNodeEnd.pOutEdges.Count == 2)
        {
            if (i == 0)
                pEdgeNext = pEdgeCurrent.pNodeEnd.pOutEdges[1];
            else
                pEdgeNext = pEdgeCurrent.pNodeEnd.pOutEdges[0];
        }
        else
        {
            for (i = 0; i < pEdgeCurrent.pNodeEnd.pOutEdges.Count; i++)
            {
                pEdge = pEdgeCurrent.pNodeEnd.pOutEdges[i];
                if (pEdge == pEdgeNext)
                    continue;
                Angle = pEdgeNext.GetAngle(pEdge);
                // Angles are measured from pEdgeNext, and CONST.EMPTY marks "none found yet".
                // Non-positive angles are preferred, with the one nearest zero winning; otherwise
                // the largest positive wins. E.g. others at -0.5, -1.2 and 0.8 give -0.5; with
                // only 0.8 and 1.5, 1.5 is chosen.
                if (Angle <= 0.0)
                {
                    if (minLeftAngle == CONST.EMPTY || Angle > minLeftAngle)
                    {
                        minLeftAngle = Angle;
                        pResultLeft = pEdge;
                    }
                }
                else
                {
                    if (minRightAngle == CONST.EMPTY || Angle > minRightAngle)
                    {
                        minRightAngle = Angle;
                        pResultRight = pEdge;
                    }
                }
            }
            if (pResultLeft != null)
                pEdgeNext = pResultLeft;
            else
                pEdgeNext = pResultRight;
        }
    }
    public void ChangeEdgeToRight()
    {
        int i;
        tEdge pResultLeft = null, pResultRight = null;
        tEdge pEdge;
        double minLeftAngle = CONST.EMPTY, minRightAngle = CONST.EMPTY, Angle;

        if (pEdgeNext == null) return;
        if (pEdgeCurrent.pNodeEnd.pOutEdges.Count == 0 || pEdgeCurrent.pNodeEnd.pOutEdges.Count == 1) return;
        DesactivateCruiseControl();
        i = pEdgeCurrent.pNodeEnd.pOutEdges.IndexOf(pEdgeNext);
        if (pEdgeCurrent.pNodeEnd.pOutEdges.Count == 2)
        {
            if (i == 0)
                pEdgeNext = pEdgeCurrent.pNodeEnd.pOutEdges[1];
            else
                pEdgeNext = pEdgeCurrent.pNodeEnd.pOutEdges[0];
        }
        else
        {
            for (i = 0; i < pEdgeCurrent.pNodeEnd.pOutEdges.Count; i++)
            {
                pEdge = pEdgeCurrent.pNodeEnd.pOutEdges[i];
                if (pEdge == pEdgeNext)
                    continue;
                Angle = pEdgeNext.GetAngle(pEdge);
                // This mirrors ChangeEdgeToLeft: non-negative angles are preferred with the
                // smallest winning, otherwise the most negative. For -0.5, -1.2 and 0.8 this gives
                // 0.8; with only -0.5 and -1.2 it gives -1.2.
                if (Angle >= 0.0)
                {
                    if (minLeftAngle == CONST.EMPTY || Angle < minLeftAngle)
                    {
                        minLeftAngle = Angle;
                        pResultLeft = pEdge;
                    }
                }
                else
                {
                    if (minRightAngle == CONST.EMPTY || Angle < minRightAngle)
                    {
                        minRightAngle = Angle;
                        pResultRight = pEdge;
                    }
                }
            }
            if (pResultLeft != null)
                pEdgeNext = pResultLeft;
            else
                pEdgeNext = pResultRight;
        }
    }
    void SetCarPositionCurrentExactlyAlongEdgeCurrent()
    {
        double x, y;
        pEdgeCurrent.FromEdgeLocalToGeodetic(AlongCurrent, AcrossCurrent, out x, out y);
        // The frame gets its origin at the edge-local point, x axis (pX, pY), y axis (vX, vY) and
        // z up; since the heading is the y axis, GetAngleToEdgeCurrent then returns 0.
        pCarPositionCurrent.SetParameters(CONST.RIGHT, CONST.RIGHT,
            x, y, 0.0, pEdgeCurrent.pX, pEdgeCurrent.pY, 0.0,
            pEdgeCurrent.vX, pEdgeCurrent.vY, 0.0, 0.0, 0.0, 1.0);
    }
    public void SetVelocityMax(double _VelocityMax)
    {
        VelocityMax = _VelocityMax;
        // With defaults, VelocityMax = 12 gives 3000 * 0.04 / (12 * 1000) = 0.01, so InFactor =
        // exp(-0.01) ≈ 0.990. VelocityMax = 0 makes the exponent infinite and InFactor 0.
        InFactor = Math.Exp(-(Feng * GameTick / (VelocityMax * Massa)));
        // The speed is also reset to half the new cap.
        Velocity = 0.5 * VelocityMax;
    }
    public void Accelerate()
    {
        // With defaults each call adds 10 * 0.04 = 0.4, capped at VelocityMax.
        if((Velocity = Velocity + PositiveAcceleration * GameTick) > VelocityMax)
            Velocity = VelocityMax;
    }
    public void Break()
    {
        // With defaults each call removes 0.4, stopping at zero.
        if ((Velocity = Velocity - BreakAcceleration * GameTick) < 0.0)
            Velocity = 0.0;
    }
    public void ActivateCruiseControl()
    {
        tEdge pEdgeByCruiseControl;
        pPathCruiseControl.Clear();
        // The route runs by length from the current edge's end node to the start node of the
        // destination edge, with a limit of 1e10.
        pFormMain.pGraph.FindPath(pEdgeCurrent.pNodeEnd,
                        pFormMain.pSetUpForm.pDestinationGameEdge.pNodeBeg, CONST.LENGTH_CRITERIA, 1e10, pPathCruiseControl);
        // An empty route, or one giving no continuation, leaves cruise control off.
        if ((pEdgeByCruiseControl = GetNextEdgeByCruiseControl()) == null)
            DesactivateCruiseControl();
        else
            pEdgeNext = pEdgeByCruiseControl;
    }
    public void DesactivateCruiseControl()
    {
        pPathCruiseControl.Clear();
    }
    tEdge GetNextEdgeByCruiseControl()
    {
        int i;
        if (pPathCruiseControl.Count == 0)
            return null;
        for (i = 0; i < pPathCruiseControl.Count; i++)
        {
            // Index i - 1 is the next edge, so the list runs from the route's final edge at index
            // 0 to its first edge at the end.
            if (pPathCruiseControl[i] == pEdgeCurrent && i > 0)
                return pPathCruiseControl[i - 1];
            if (pPathCruiseControl[i] == pEdgeCurrent && i == 0)
                return null;
        }
        // If the current edge is not on the route, the route's first edge (the last index) is
        // taken when it starts where the current edge ends.
        if (pEdgeCurrent.pNodeEnd == pPathCruiseControl[pPathCruiseControl.Count - 1].pNodeBeg)
            return pPathCruiseControl[pPathCruiseControl.Count - 1];
        return null;
    }
    public bool bCruiseControlOn
    {
        get { return pPathCruiseControl.Count != 0; }
    }
    public double GetSpeed()
    { return Velocity; }
}
