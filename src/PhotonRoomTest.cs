/*
 * Shows one room entry: on start it finds the room manager by tag and the Grid object, and sets
 * its child Text label to the room ID. JoinRoom asks the manager to join that room, then destroys
 * every child of the grid.
 */
using UnityEngine;

public class PhotonRoomTest : MonoBehaviour
{
    private PhotonManager p_Mgr;
    private GameObject GridView;
    public RoomData RoomInfo = new RoomData();

    //--たんに生成されたとき初期化--//
    private void Start()
    {
        p_Mgr = GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>();
        GridView = GameObject.Find("Grid");

        UILabel UL = transform.FindChild("Text").GetComponent<UILabel>();
        UL.text = RoomInfo.RoomID;
    }

    public void JoinRoom()
    {
        p_Mgr.JoinRoom(RoomInfo.RoomID);

        foreach (Transform child in GridView.transform)
            Destroy(child.gameObject);
    }

    public class RoomData
    {
        public string RoomID;
    }
}
