/// <summary>
/// The building kinds, as numbered in column 11 of BuidingCsv.txt (CBuildingData.BuildingType).
/// Firemen of the ambulance garage (8) fetch their kit from the rescue equipment room.
/// </summary>
public enum BuildingType_Enum
{
    GarageType = 1,
    HotlineRoomType = 2,
    ShowerRoomType = 3,
    RestaurantType = 4,
    CasualRoom = 5,
    DrillRoom = 6,
    EquipmentRoom = 7,
    AmbulanceGarage = 8,
    EquipmentRescueRoom = 9,
    BuildingType_Count,
}
