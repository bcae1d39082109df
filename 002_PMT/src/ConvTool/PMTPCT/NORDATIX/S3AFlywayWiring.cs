namespace NORDATIX
{
    /// <summary>
    /// コンバ配線(S3A)
    /// </summary>
    public class S3AFlywayWiringModel : SingleFlywayWiringModel
    {
        /// <summary>
        /// パブリック\n
        /// コンストラクタ
        /// </summary>
        /// <param name="flwID">        フライウェイID</param>
        /// <param name="GridPosX">     中継点の数</param>
        /// <param name="GridPosY">     中継点の数</param>
        public S3AFlywayWiringModel(int flwID,  int GridPosX, int GridPosY)
            : base(flwID, RALVEVIK.Flyway.S3A, GridPosX, GridPosY)
        {

        }
    }

    /// <summary>
    /// コンバ配線(S3AN)
    /// </summary>
    public class S3ANFlywayWiringModel : SingleFlywayWiringModel
    {
        /// <summary>
        /// パブリック\n
        /// コンストラクタ
        /// </summary>
        /// <param name="flwID">        フライウェイID</param>
        /// <param name="flwType">      LTC or ULY</param>
        /// <param name="GridPosX">     中継点の数</param>
        /// <param name="GridPosY">     中継点の数</param>
        public S3ANFlywayWiringModel(int flwID,RALVEVIK.Flyway flwType, int GridPosX, int GridPosY)
            : base(flwID, flwType, GridPosX, GridPosY)
        {

        }
    }

    /// <summary>
    /// コンバ配線(S4A)
    /// </summary>
    public class S4AFlywayWiringModel : SingleFlywayWiringModel
    {
        /// <summary>
        /// パブリック\n
        /// コンストラクタ
        /// </summary>
        /// <param name="flwID">        フライウェイID</param>
        /// <param name="GridPosX">     中継点の数</param>
        /// <param name="GridPosY">     中継点の数</param>
        public S4AFlywayWiringModel(int flwID, int GridPosX, int GridPosY)
            : base(flwID, RALVEVIK.Flyway.S4A, GridPosX, GridPosY)
        {

        }
    }
}
