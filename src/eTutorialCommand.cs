/// <summary>
/// チュートリアルコマンドの種類
/// </summary>
public enum eTutorialCommand
{
    // 画面制御.
    WaitTap                        = 0
    ,WaitTime                        = 1
    ,ShakeAll                        = 2
    ,PlayBGM                        = 3
    ,StopBGM                        = 4
    ,PlaySE                            = 5
    ,StopSE                            = 6
    ,FadeScreen                        = 7
    ,SetLayer                        = 8
    ,SetText                        = 9
    ,SetReferenceArea                = 10
    ,SetControlArea                    = 11
    ,SetHandIcon                    = 12
    ,WaitControl                    = 13
    ,AddReferenceArea                = 14
    ,SetReferenceButtonArea            = 15
    ,SetHandIconButton                = 16

    // キャラクター制御.
    ,SpeakCharacter                    = 100
    ,CreateImage                    = 200
    ,MoveCharacter                    = 201
    ,ShakeCharacter                    = 202
    ,JumpCharacter                    = 203
    ,ScalingCharacter                = 204
    ,FadeCharacter                    = 205
}
