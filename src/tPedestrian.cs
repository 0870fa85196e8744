/*
 * A walker keeps a position and orientation frame, whose x axis is its heading.
 * SetInitialPositionAndOrientation sets the heading before any move. MakeMove saves the current
 * frame as the previous one and then steps forward. Draw maps the position through the form to
 * screen pixels and paints a marker. It adds a red outline and a countdown label while a collision
 * is predicted.
 */
using System.Windows.Forms;
using System.Drawing;
using Dijkstra;

class tPedestrian
{
	CollisionForm pMyCollisionForm = null;

	tTripleAnglePoint pOrigin = new tTripleAnglePoint();
	tTripleAnglePoint pOriginPrev = new tTripleAnglePoint();

	public double xv { get { return pOrigin.Get_xX(); } }
	public double yv { get { return pOrigin.Get_xY(); } }

	public double x { get { return pOrigin.GetXor(); } }
	public double y { get { return pOrigin.GetYor(); } }

	public double Velocity = 2;

	public double GameTimeInt = 0.1;

	public string strName = "No Name";

	Color clColor = Color.Green;

	public bool bCollisionPredictStatus = false;
	public double TimeOfCollision = 0;

	public tPedestrian(CollisionForm _pMyCollisionForm)
	{
		pMyCollisionForm = _pMyCollisionForm;
	}

	public void SetInitialPositionAndOrientation(double _X, double _Y, double _XV, double _YV)
	{
		pOrigin.SetOrigin(_X, _Y, 0);
		double xv = _XV;
		double yv = _YV;
		double zv = 0;
		// If the direction cannot be normalised, the heading falls back to the +x axis.
		if(!COMMON.bNormilize(ref xv, ref yv))
		{
			xv = 1;
			yv = 0;
		}

		// The second axis is the heading turned a quarter turn, e.g. (1,0) gives (0,1).
		double xv2 = -yv;
		double yv2 = xv;
		double zv2 = 0;


		double xv3 = 0;
		double yv3 = 0;
		double zv3 = 1;

		pOrigin.Set_xX(xv);
		pOrigin.Set_xY(yv);
		pOrigin.Set_xZ(zv);

		pOrigin.Set_yX(xv2);
		pOrigin.Set_yY(yv2);
		pOrigin.Set_yZ(zv2);

		pOrigin.Set_zX(xv3);
		pOrigin.Set_zY(yv3);
		pOrigin.Set_zZ(zv3);

		pOrigin.CloneTo(pOriginPrev);
	}

	public void MakeMove()
	{
		double xv = pOrigin.Get_xX(), yv = pOrigin.Get_xY();

		// The frame before the step is kept in pOriginPrev.
		pOrigin.CloneTo(pOriginPrev);
		// The offset is Velocity along the heading, e.g. Velocity 2 with heading (0.6,0.8) gives
		// (1.2,1.6).
		pOrigin.MoveOrigin(Velocity * xv, Velocity * yv, 0);
	}

	public void SetColor(Color _clColor)
	{
		clColor = _clColor;
	}

	public Color GetColor()
	{
		return clColor;
	}

	public void Draw()
	{
		Graphics graph = pMyCollisionForm.pGraph1;
		double xd = pOrigin.GetXor(), yd = pOrigin.GetYor();

		int scX, scY;
		pMyCollisionForm.GeodeticToScreen(xd, yd, out scX, out scY);

		// A 10-pixel square centred on the screen point.
		using (SolidBrush pBrush = new SolidBrush(clColor))
			graph.FillRectangle(pBrush, scX - 5, scY - 5, 10, 10);
		using (Pen pPen = new Pen(Color.Black))
			graph.DrawRectangle(pPen, scX - 5, scY - 5, 10, 10);

		if(bCollisionPredictStatus)
			using (Pen pPen = new Pen(Color.Red, 2))
				graph.DrawRectangle(pPen, scX - 8, scY - 8, 16, 16);

		// The label shows TimeOfCollision scaled by 0.1 to one decimal, e.g. 37 shows as 3.7.
		if (bCollisionPredictStatus)
			using (Font pFont = new Font("Arial", 12, FontStyle.Italic))
			using (SolidBrush pBrush = new SolidBrush(clColor))
				graph.DrawString(COMMON.MyRound(0.1 * TimeOfCollision, 1).ToString(), pFont, pBrush, new Point(scX + 10, scY - 5));
	}
}
