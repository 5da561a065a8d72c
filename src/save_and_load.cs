using UnityEngine;

/// <summary>
/// Static state passed between scenes: game_load picks the start mode and game_sun the saved sun
/// choice.
/// </summary>
public class save_and_load : MonoBehaviour
{
    public static int game_load = 0; //0 - Новая игра, 1 - Загрузка сохранения, 2 - Новая игра с другим солнцем
    //0 - заново, 1 - с сохранением, 2 - заново с другой точкой восхода
    public static int game_sun;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
         
    }
}
