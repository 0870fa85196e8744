/// <summary>
/// Константы, используемые в приложении
/// </summary>
public static class CONST
{
    //Используется при создании графа
    public static int PASSIVE = 0, FIRST_CLICK = 1, SECOND_CLICK = 2;   //Режимы графа
    public static int EMPTY = -99999;   //Пустой элемент
    public static double UNDEFINED = 9.99e99;
    public static int ORIGIN_NODE = 0, COMMON_NODE = 1, DESTINATION_NODE = 2;   //Роли узла     
    public static int LENGTH_CRITERIA = 0, COST_CRITERIA = 1;   //Критерии для поиска пути (по длине, по стоиомости)
    public static int CONTINUE = 0, FINISH = 1, BLIND_ALLEY = 2;   //Ситуация при прогоне по списку смежных вершин
    public static int REDUCED_MODE = 0, NORMAL_MODE = 1;   //Полный (со вторым естественным выбором) или упрощённый прогон по смежному ребру
    public static int RIGHT = 0, LEFT = 1;  //Направление
    public static byte NO_NUMBER = (byte)255; //Когда номер етественного проезда ничего не значит
    //Используются при панорамировании
    public static int MOVE_OFF = 0, MOVE_ON = 1;
    public static int AROUND_Z = 1, AROUND_X = 7, AROUND_Y = 8;
    public static int MOVE_XY = 0, X_DOWN = 0;
    //Используются при оисовке маркеров
    public static int MODE_XYZ = 0,
            MODE_XYZARGB = 1,
            NO_SUBGROUP = -1;
    public static int MODE_MOVE = 0, MODE_ROTATE = 1;//Режим шага

    //Используются при измерении азимута и дальности
    public static int PARAM_GREEN = 0, PARAM_RED = 1;

    //Применяется при визулизации харитограммной помехи
    public static int CLOCKWISE_DIRECTION = 0, COUNTERCLOCKWISE_DIRECTION = 1;

    public static int NOTHING_EVENT = 0, COLLISION_EVENT= 1, OUT_OF_ROAD_EVENT = 2, SUCCESS_EVENT = 3;

    public static int STREET_TYPE_MAIN_ROAD = 0, STREET_TYPE_SECONDARY_ROAD = 1, STREET_TYPE_NO_PARKING = 2;

    public static int POINT_DELIMETER = 0, COMMA_DELIMETER = 1;

}
