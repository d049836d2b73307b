#!/usr/bin/env bash
# Stand-in for the krpano pano tool (krpanotools); not the real tool. It knows one command,
#   sphere2cube -o=FOLDER PANORAMA
# which writes the six cube faces f r b l u d (.jpg, a quarter of the panorama's width each) of an
# equirectangular panorama into FOLDER with ffmpeg's v360 filter, printing "[BUILD] N%" lines.
# Every other command, registration and licence commands included, is refused with a non-zero exit.
set -u
if [ "${1:-}" != sphere2cube ]; then
  echo "[ERROR] command refused by this stand-in (no registration or licence here): ${1:-}" >&2
  exit 3
fi
shift
out="" src=""
for argument in "$@"; do
  case "$argument" in
    -o=*) out="${argument#-o=}" ;;
    -*) ;;
    *) src="$argument" ;;
  esac
done
if [ -z "$out" ] || [ ! -f "$src" ]; then
  echo "[ERROR] usage: sphere2cube -o=FOLDER PANORAMA" >&2
  exit 2
fi
width=$(ffprobe -v error -select_streams v:0 -show_entries stream=width -of csv=p=0 "$src") || exit 1
size=$((width / 4))
mkdir -p "$out" || exit 1
faces=(f r b l u d); yaws=(0 90 180 -90 0 0); pitches=(0 0 0 0 90 -90)
for i in 0 1 2 3 4 5; do
  filter="v360=input=e:output=flat:yaw=${yaws[i]}:pitch=${pitches[i]}:h_fov=90:v_fov=90:w=$size:h=$size"
  ffmpeg -nostdin -v error -y -i "$src" -vf "$filter" -frames:v 1 -q:v 2 "$out/${faces[i]}.jpg" || { echo "[ERROR] face ${faces[i]} failed"; exit 1; }
  echo "[BUILD] $(( (i + 1) * 100 / 6 ))%"
done
echo "[SUCCESS] $out"
