namespace RALVEVIK
{
    /**
	* @brief Axis ID definition  
	*/
    public enum AXIS
    {
	    X =1,
	    Y =2,
	    Z =3,
	    Rx =4,
	    Ry =5,
	    Rz =6,
        // the names the GUI uses for the same values
        RX = Rx, RY = Ry, RZ = Rz,
    }


}
